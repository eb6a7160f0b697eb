using UnityEngine;

/// <summary>
/// game_id is posted as an int, always present even when unset.
/// </summary>
public class EventNextRewardPointRequestParam : RequestPack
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
