using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list and dictionary fields are omitted when null, while score, coin, combo, skill and
/// adventStatus are always posted. Keys go out exactly as named, so adventStatus is sent in camel
/// case unlike the rest.
/// </summary>
public class PuzzleFinishRequestParam : RequestPack
{
	/// <summary>
	/// ピースで倒した数
	/// </summary>
    public List<int> piece
    {
        get;
        set; 
    }

	/// <summary>
	/// スペシャルピースで倒した数
	/// </summary>
    public List<int[]> special
    {
        get;
        set;
    }

	/// <summary>
	/// ボムで倒した数
	/// </summary>
    public List<int[]> bomb
    {
        get;
        set;
    }

	/// <summary>
	/// スコア
	/// </summary>
    public long score
    {
        get;
        set;
    }

	/// <summary>
	/// クリア時の残りWAVEコイン
	/// </summary>
    public long coin
    {
        get;
        set;
    }

	/// <summary>
	/// 最大コンボ数
	/// </summary>
    public int combo
    {
        get;
        set;
    }

	/// <summary>
	/// スキル発動回数
	/// </summary>
    public int skill
    {
        get;
        set;
    }

	/// <summary>
	/// チェストで倒した数
	/// </summary>
    public List<Dictionary<string, int>> chest
    {
        get;
        set;
    }

	/// <summary>
	/// 依頼ステータス
	/// </summary>
    public int adventStatus
    {
        get;
        set;
    }

	public void Dump()
    {
        Debug.Log( piece + " : " + special + " : " + bomb + " : " + score + " : " + combo + " : " + skill + " : " + adventStatus );
    }
}
