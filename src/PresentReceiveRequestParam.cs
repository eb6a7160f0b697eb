using UnityEngine;

/// <summary>
/// id and kind are both always posted; zero is sent if unset.
/// </summary>
public class PresentReceiveRequestParam : RequestPack
{
	/// <summary>
	/// プレゼントID
	/// </summary>
    public int id
    {
        get;
        set;
    }

    /// <summary>
    /// プレゼント種類
    /// </summary>
    public int kind
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( id + "  ,   " + kind );
    }
}
