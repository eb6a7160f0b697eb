using UnityEngine;

/// <summary>
/// Same single friend_id field as the achievement request; always posted.
/// </summary>
public class TrainingCancelRequestParam : RequestPack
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
