using UnityEngine;

/// <summary>
/// Dump masks all three values; any null password field is omitted from the post.
/// </summary>
public class TransferPasswordEditRequestParam : RequestPack
{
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
	/// 旧パスワード
	/// </summary>
	public string password_before
	{
		get;
		set;
	}

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( "****" + "   ,   " + "****" + "   ,   " + "****" );
    }
}
