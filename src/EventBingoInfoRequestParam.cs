using UnityEngine;

/// <summary>
/// event_id is always posted, even when left at zero.
/// </summary>
public class EventBingoInfoRequestParam : RequestPack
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
