using UnityEngine;

/// <summary>
/// chara_id is an int, so it is always posted, even as zero.
/// </summary>
public class CharacterEvolutionChangeRequestParam : RequestPack
{
	/// <summary>
	/// キャラクター
	/// </summary>
    public int chara_id
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        Debug.Log( chara_id );
    }
}
