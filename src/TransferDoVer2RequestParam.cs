using UnityEngine;

/// <summary>
/// Account and password replace the single code of TransferDo; Dump masks the password.
/// </summary>
public class TransferDoVer2RequestParam : RequestPack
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
    /// パスワード
    /// </summary>
    public string password
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( account + "   ,   " + "****" );
    }
}
