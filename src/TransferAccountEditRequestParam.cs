using UnityEngine;

/// <summary>
/// Both account strings are optional in packing; null values are not posted.
/// </summary>
public class TransferAccountEditRequestParam : RequestPack
{
	/// <summary>
	/// アカウント
	/// </summary>
    public string account
    {
        get;
        set;
    }

    /// <summary>
    /// 旧アカウント
    /// </summary>
    public string account_before
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( account + "   ,   " + account_before );
    }
}
