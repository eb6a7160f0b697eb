using UnityEngine;

/// <summary>
/// item_id, num and chara_id are always posted; num is zero if the caller forgets it.
/// </summary>
public class UseExpItemRequestParam : RequestPack
{
	/// <summary>
	/// 経験値アイテムID
	/// </summary>
    public int item_id
    {
        get;
        set;
    }

    /// <summary>
    /// 個数
    /// </summary>
    public int num
    {
        get;
        set;
    }

    /// <summary>
    /// キャラクター
    /// </summary>
    public int chara_id
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( item_id + "   ,   " + num + "   ,   " + chara_id );
    }
}
