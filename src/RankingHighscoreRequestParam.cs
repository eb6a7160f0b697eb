using UnityEngine;

/// <summary>
/// FriendListRequestParam inherits these fields, so changes here alter that request too.
/// </summary>
public class RankingHighscoreRequestParam : RequestPack
{
    /// <summary>
    /// オフセット
    /// </summary>
    public int offset
    {
        get;
        set;
    }

    /// <summary>
    /// 取得数
    /// </summary>
    public int limit
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( offset + "   ,   " + limit );
    }
}
