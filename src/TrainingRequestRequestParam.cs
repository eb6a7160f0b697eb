using UnityEngine;

/// <summary>
/// type must be set to 1, 2 or 3; an unset int is still posted, as zero.
/// </summary>
public class TrainingRequestRequestParam : RequestPack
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
    /// 修行種別
    /// 1=共闘修行(3日)
    /// 2=町内修行(5日) ※非特化キャラ限定
    /// 3=MASTER修行(10日) ※非特化キャラ限定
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
        Debug.Log( friend_id + " : " + type );
    }
}
