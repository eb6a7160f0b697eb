using UnityEngine;

/// <summary>
/// All three fields are strings, so any left null is simply dropped from the post data.
/// </summary>
public class FriendSearch2RequestParam : RequestPack
{
	/// <summary>
	/// 名前
	/// </summary>
    public string name
    {
        get;
        set;
    }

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
        Debug.Log( name + ", " + limit + ", " + offset );
    }
}
