using UnityEngine;

/// <summary>
/// game_id is an int here, unlike the string game_id of PuzzleStart.
/// </summary>
public class MyrankListEventRequestParam : RequestPack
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
        Debug.Log( game_id + "   ,   " );
    }
}
