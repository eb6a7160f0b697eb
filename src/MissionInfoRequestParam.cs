using UnityEngine;

/// <summary>
/// done is always posted; zero is sent when left unset.
/// </summary>
public class MissionInfoRequestParam : RequestPack
{
	/// <summary>
	/// 未クリア表示フラグ
	/// </summary>
    public int done
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( done );
    }
}
