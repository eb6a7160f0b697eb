/*
 * Builds the character data for a common avatar from user and master records, which are looked up
 * in one of three ways chosen by the param. The name is always Common, so the controller loads the
 * CommonView and CommonStateControl types.
 */
using UnityEngine;
using ApiData;
using MasterData;

public class CommonModel : AvatarModel {

    const string PREFIX = "Common";

    UserCharacter m_UserCharacterData;
    CharacterMaster m_CharacterMasterData;

    CommonModelParam m_Param;

    public CommonModel(CommonModelParam param){
        m_Param = param;

        SetupReference();

		data = new CharacterData();
		data.id = m_CharacterMasterData.id;
		data.name = PREFIX;

        // Evolution comes from the user's record when there is one (evolution above zero),
        // otherwise from the param.
        if(m_UserCharacterData == null){
            data.evolve = param.evolve;
        }
        else{
            data.evolve = m_UserCharacterData.evolution > 0;
        }

		// COMPOSE avatars are never flipped; other avatars follow the master flip flag, and
		// without master data flip is not set here.
		if(m_Param.type == AvatarType.COMPOSE){
			data.flip = false;
		}
		else{
            if(m_CharacterMasterData != null){
    			data.flip = m_CharacterMasterData.flip > 0;
            }
		}
    }

    void SetupReference(){
        var userDataManager = StaticMonoBehaviour<UserDataManager>.instance;
        var userDataProxy = userDataManager.Proxy;
        var masterDataManager = StaticMonoBehaviour<MasterDataManager>.instance;
        // m_Param.index is a list position for INDEX and a master id for CHARACTER_ID and
        // MASTER_ID.
        switch(m_Param.refParam){
            case COMMON_MODEL_REF.INDEX:
                var list = userDataManager.GetUserCharacterListByType(1);
                m_UserCharacterData = list[m_Param.index];
                m_CharacterMasterData = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(m_UserCharacterData.master_id);
                break;
            case COMMON_MODEL_REF.CHARACTER_ID:
                m_UserCharacterData = userDataManager.GetUserCharacterByMasterId(m_Param.index);
                m_CharacterMasterData = masterDataManager.GetCharaById(m_UserCharacterData.master_id);
                break;
            case COMMON_MODEL_REF.MASTER_ID:
                m_CharacterMasterData = masterDataManager.GetCharaById(m_Param.index);
                // An unknown master id still gets a stub record with that id, so data.id is set,
                // while the user record stays null.
                if(m_CharacterMasterData == null){
                    m_CharacterMasterData = new CharacterMaster();
                    m_CharacterMasterData.id = m_Param.index;
                }
                break;
        }
    }
}
