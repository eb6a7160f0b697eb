/*
 * Holds the party's character ids; Pack sends them under chara_id_list unless the list is null,
 * and Dump logs each id.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterSetUpdateRequestParam : RequestPack
{
	/// <summary>
	/// パーティキャラリスト
	/// </summary>
    public List<int> chara_id_list
    {
        get;
        set;
    }

    /// <summary>
    /// debug
    /// </summary>
    public void Dump()
    {
        foreach ( int c in chara_id_list )
        {
            Debug.Log( c );
        }
    }
}
