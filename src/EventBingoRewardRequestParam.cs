using UnityEngine;

/// <summary>
/// event_id is an int, so an unset value still goes out as zero.
/// </summary>
public class EventBingoRewardRequestParam : RequestPack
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
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( event_id );
    }
}
