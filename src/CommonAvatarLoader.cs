/*
 * Loads the common avatar prefab and initialises its CommonController from one shared parameter
 * object. Each public Load method fills that object in before calling LoadInternal. The three
 * entry points differ in how the index field is read, set through refParam: as a list index, a
 * user character id or a master id. Because the object is reused, fields a method does not set,
 * such as type and evolve, keep the values left by an earlier master-id load.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 汎用のアバターローダー
/// </summary>
public class CommonAvatarLoader : StaticMonoBehaviour<CommonAvatarLoader>
{
    private const string COMMON_AVATAR = "Prefabs/Avatar/CommonAvatar";
    private CommonModelParam m_Param;

    /// <summary>
    /// Scale factors indexed by the AVATAR_SIZE value; for example, an enum value of 1 gives 1.15,
    /// and a value outside 0 to 2 throws IndexOutOfRangeException.
    /// </summary>
    private float[] m_Sizes = {1f,1.15f,1.3f};

    public float GetSize(AVATAR_SIZE size)
    {
        int index = (int)size;
        return m_Sizes[index];
    }

    protected override bool Awake()
    {
        m_Param = new CommonModelParam();
        // Normalize defaults to true; only LoadByMasterId can turn it off.
        m_Param.normalize = true;
        return base.Awake();
    }

    /// <summary>
    /// ユーザーキャラクターをロード
    /// </summary>
    /// <param name="userCharaIndex">ユーザーキャラクターIndex</param>
    /// <returns></returns>
    public GameObject LoadByIndex(int userCharaIndex, AVATAR_SIZE size = AVATAR_SIZE.SMALL)
    {
        m_Param.index = userCharaIndex;
        m_Param.refParam = COMMON_MODEL_REF.INDEX;
        m_Param.size = GetSize(size);
        return LoadInternal();
    }

    /// <summary>
    /// ユーザーキャラクターをロード
    /// </summary>
    /// <param name="charaId">ユーザーキャラクターID</param>
    /// <returns></returns>
    public GameObject LoadByUserCharaId(int charaId, AVATAR_SIZE size = AVATAR_SIZE.SMALL)
    {
        m_Param.index = charaId;
        m_Param.refParam = COMMON_MODEL_REF.CHARACTER_ID;
        m_Param.size = GetSize(size);
        return LoadInternal();
    }

    /// <summary>
    /// マスターキャラクターをロード
    /// </summary>
    /// <param name="masterId">マスターキャラクターId</param>
    /// <param name="type">アバタータイプ</param>
    /// <returns></returns>
    public GameObject LoadByMasterId(int masterId,AvatarType type,bool evolve,AVATAR_SIZE size = AVATAR_SIZE.SMALL,bool normalize = true)
    {
        m_Param.index = masterId;
        m_Param.type = type;
        m_Param.refParam = COMMON_MODEL_REF.MASTER_ID;
        m_Param.size = GetSize(size);
        m_Param.evolve = evolve;
        m_Param.normalize = normalize;
        return LoadInternal();
    }

    // キャラID <-> インデックス
    public int ConverIdToIndex(int charaId,bool isMasterId)
    {
        List<ApiData.UserCharacter> characters = UserDataManager.instance.Proxy.UserCharacters;
        if (isMasterId)
        {
            // FindIndex returns -1 when no user character matches.
            return characters.FindIndex(x => x.master_id == charaId);
        }
        else
        {
            return characters.FindIndex(x => x.id == charaId);
        }
    }
    #region PrivateFuncs

    private GameObject LoadInternal()
    {
        GameObject prefab = ResourceManager.LoadPrefab(COMMON_AVATAR);
        var controller = prefab.GetComponent<CommonController>();
        controller.Init(m_Param);
        // Restores the default, so a normalize=false passed to LoadByMasterId applies to that one
        // load only.
        m_Param.normalize = true;
        
        return prefab;
    }

   

    #endregion
}
