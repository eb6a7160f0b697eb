using UnityEngine;

/// <summary>
/// Both fields are strings, so a null signature is simply not sent.
/// </summary>
public class PaymentAppleRequestParam : RequestPack
{
	/// <summary>
	/// レシート
	/// </summary>
    public string receipt
    {
        get;
        set;
    }

	/// <summary>
	/// 署名
	/// </summary>
	public string signature
	{
		get;
		set;
	}

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( receipt );
    }
}
