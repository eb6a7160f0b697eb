using UnityEngine;

/// <summary>
/// step is always posted, so an unset value reports progress zero.
/// </summary>
public class UserTutorialRequestParam : RequestPack
{
	/// <summary>
	/// チュートリアルの進捗状況
	/// </summary>
    public int step
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( step );
    }
}
