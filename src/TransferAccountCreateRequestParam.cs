using UnityEngine;

/// <summary>
/// Dump masks both password fields; all three strings are dropped from the post when null.
/// </summary>
public class TransferAccountCreateRequestParam : RequestPack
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
    /// パスワード確認
    /// </summary>
    public string password_confirm
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( account + "   ,   " + "****" + "   ,   " + "****" );
    }
}
