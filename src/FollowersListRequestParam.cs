using UnityEngine;

/// <summary>
/// limit and offset are strings here, and either is omitted when left null.
/// </summary>
public class FollowersListRequestParam : RequestPack
{
	/// <summary>
	/// 取得数
	/// </summary>
    public string limit
    {
        get;
        set;
    }

    /// <summary>
    /// オフセット
    /// </summary>
    public string offset
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( limit + ", " + offset );
    }
}
