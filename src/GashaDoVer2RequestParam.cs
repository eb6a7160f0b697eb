using UnityEngine;

/// <summary>
/// Same field as GashaDo; only the class chosen by API name differs.
/// </summary>
public class GashaDoVer2RequestParam : RequestPack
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
