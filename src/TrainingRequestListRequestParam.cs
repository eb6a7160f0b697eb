using UnityEngine;

/// <summary>
/// type is always sent; leaving it unset requests 0, which means all.
/// </summary>
public class TrainingRequestListRequestParam : RequestPack
{
	/// <summary>
	/// 取得種別
	/// 0:全て
	/// 1:送信のみ
	/// 2:受信のみ
	/// </summary>
    public int type
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( type );
    }
}
