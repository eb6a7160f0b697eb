using UnityEngine;

/// <summary>
/// type and limit are always posted; an unset type is 0, meaning no read filter.
/// </summary>
public class UserNewsRequestParam : RequestPack
{
	/// <summary>
	/// ニュース種別
	/// 0: 既読・未読なし
	/// 1: 未読ニュースのみ
	/// 2: 既読ニュースのみ
	/// </summary>
    public int type
    {
        get;
        set;
    }

    /// <summary>
    /// 表示件数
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
        Debug.Log( type + " : " + limit );
    }
}
