using UnityEngine;

/// <summary>
/// gasha_id is a string; a null one is omitted from the request.
/// </summary>
public class GashaDoRequestParam : RequestPack
{
	/// <summary>
	/// ガシャID
	/// </summary>
    public string gasha_id
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( gasha_id );
    }
}
