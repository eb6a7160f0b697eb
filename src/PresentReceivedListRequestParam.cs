using UnityEngine;

/// <summary>
/// Same offset and limit pair as PresentList; both always sent as ints.
/// </summary>
public class PresentReceivedListRequestParam : RequestPack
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
    /// 保持プレゼント数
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
