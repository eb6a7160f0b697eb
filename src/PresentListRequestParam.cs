using UnityEngine;

/// <summary>
/// offset and limit are ints, so both are always posted, zero included.
/// </summary>
public class PresentListRequestParam : RequestPack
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
    /// ひめ数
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
