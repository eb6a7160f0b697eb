/*
 * Request payloads carry a single chara_id. The subclass reuses it unchanged for support character
 * updates.
 */
using UnityEngine;
using MasterData;

public class CharacterFrontUpdateRequestParam : RequestPack
{
    public CharacterFrontUpdateRequestParam()
    {

    }

    public int chara_id
    {
        get;
        set;
    }

    public void Dump()
    {
        Debug.Log(chara_id);
    }
}

public class CharacterSupportUpdateRequestParam : CharacterFrontUpdateRequestParam
{
    public CharacterSupportUpdateRequestParam()
    {
        
    }
}
