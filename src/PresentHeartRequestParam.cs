using UnityEngine;

/// <summary>
/// target_user_id is always posted, zero when not set.
/// </summary>
public class PresentHeartRequestParam : RequestPack
{
	/// <summary>
	/// ターゲットユーザーID
	/// </summary>
    public int target_user_id
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( target_user_id );
    }
}
