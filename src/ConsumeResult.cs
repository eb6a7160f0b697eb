/*
 * Holds the outcome of one consume call as seven values. The constructor sets them once, and each
 * getter hands back its stored value unchanged; nothing else in the class writes them.
 */
using UnityEngine;

public class ConsumeResult : MonoBehaviour
{
    private bool isSuccess;
    private string message;
    private int code;
    private string receipt;
    private string productId;
    private string date;
    private string signature;

    /// <summary>
    /// Assigns each argument to the field of the same name. The order of assignment has no effect,
    /// because no field depends on another.
    /// </summary>
    public ConsumeResult(bool isSuccess, string message, int code, string receipt, string productId, string date, string signature)
    {
        this.productId = productId;
        this.isSuccess = isSuccess;
        this.message = message;
        this.code = code;
        this.receipt = receipt;
        this.date = date;
        this.signature = signature;
    }

    public bool getIsSuccess()
    {

        return this.isSuccess;

    }


    public string getMessage()
    {
        return this.message;

    }

    public int getCode()
    {
        return this.code;

    }


    public string getReceipt()
    {
        return this.receipt;

    }

    public string getProductId()
    {
        return this.productId;
    }

    public string getDate()
    {
        return this.date;

    }


    public string getSignature()
    {
        return this.signature;

    }

}
