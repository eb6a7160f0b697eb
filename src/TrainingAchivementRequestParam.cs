using UnityEngine;

/// <summary>
/// friend_id is always posted, zero if the caller never sets it.
/// </summary>
public class TrainingAchivementRequestParam : RequestPack
{
	/// <summary>
	/// フレンドID
	/// </summary>
    public int friend_id
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( friend_id );
    }
}
