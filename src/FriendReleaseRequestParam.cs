using UnityEngine;

/// <summary>
/// Same single field as the follow request; follow_id is always posted.
/// </summary>
public class FriendReleaseRequestParam : RequestPack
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
