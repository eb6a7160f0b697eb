using UnityEngine;

/// <summary>
/// Same fields as the Apple payment request; null values are dropped.
/// </summary>
public class PaymentGoogleRequestParam : RequestPack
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
