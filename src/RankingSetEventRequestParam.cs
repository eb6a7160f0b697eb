using UnityEngine;

/// <summary>
/// All four ints are always posted, so game_id and schedule_id go as zero when not set.
/// </summary>
public class RankingSetEventRequestParam : RequestPack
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
    /// ゲームID
    /// </summary>
    public int game_id
    {
        get;
        set;
    }

    /// <summary>
    /// イベントのスケジュールID
    /// </summary>
    public int schedule_id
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
