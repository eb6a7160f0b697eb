using UnityEngine;

/// <summary>
/// game_id is always posted; forgetting to set it sends zero.
/// </summary>
public class EventPointRequestParam : RequestPack
{
	/// <summary>
	/// ゲームID
	/// </summary>
    public int game_id
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( game_id );
    }
}
