using UnityEngine;

/// <summary>
/// follow_id is always posted; an unset one goes out as zero.
/// </summary>
public class FriendFollowingRequestParam : RequestPack
{
	/// <summary>
	/// フォローユーザーID
	/// </summary>
    public int follow_id
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( follow_id );
    }
}
