using UnityEngine;

/// <summary>
/// code is a string and is left out of the post if null.
/// </summary>
public class TransferDoRequestParam : RequestPack
{
	/// <summary>
	/// 引き継ぎコード
	/// </summary>
    public string code
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( code );
    }
}
