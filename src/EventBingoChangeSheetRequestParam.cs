using UnityEngine;

/// <summary>
/// Both ints are always posted, zero included, since value types are never null.
/// </summary>
public class EventBingoChangeSheetRequestParam : RequestPack
{
	/// <summary>
	/// イベントID
	/// </summary>
    public int event_id
    {
        get;
        set;
    }

    /// <summary>
    /// ビンゴID
    /// </summary>
    public int group_id
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( event_id + " : " + group_id );
    }
}
