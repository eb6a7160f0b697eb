using UnityEngine;

/// <summary>
/// Here receipt is an int ID and always posted, unlike the string receipts.
/// </summary>
public class PaymentCoinRequestParam : RequestPack
{
	/// <summary>
	/// レシートID
	/// </summary>
    public int receipt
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
