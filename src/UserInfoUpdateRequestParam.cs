using UnityEngine;

/// <summary>
/// name is a string and is omitted from the post when null.
/// </summary>
public class UserInfoUpdateRequestParam : RequestPack
{
	/// <summary>
	/// ユーザー名
	/// </summary>
    public string name
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( name );
    }
}
