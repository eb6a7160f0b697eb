/*
 * Drives a character selection screen. It waits for UserDataManager to finish loading, then splits
 * the character master records by type into front and sub lists and fills four dropdowns. Changes
 * to the dropdowns are pushed back through UserDataManager or the shared UserDataProxy. Each
 * character dropdown has one leading non-character option, so list index i maps to dropdown value
 * i + 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class CharacterChooser : MonoBehaviour
{
    [SerializeField]
    Dropdown m_FrontDD;
    [SerializeField]
    Dropdown m_SubDD;
    [SerializeField]
    Dropdown m_FrontLvDD;
    [SerializeField]
    Dropdown m_SubLvDD;

	/// <summary>
	/// These lists are filled in Start, so the change handlers below rely on Start having finished.
	/// </summary>
	List<MasterData.CharacterMaster> m_FrontCharacters;
	List<MasterData.CharacterMaster> m_SubCharacters;
    List<MasterData.CharacterMaster> m_Characters;
    int m_FrontSelection = -1;
    int m_SubSelection = -1;
	UserDataProxy m_Proxy;

	/// <summary>
	/// Runs as a coroutine. It polls once a second so that the master records and the proxy are
	/// read only after loading is no longer busy.
	/// </summary>
	IEnumerator Start()
	{
        while ( StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
        {
        	yield return new WaitForSeconds(1.0f);
        }

        // The cast assumes the CHARACTER entry is stored as a List of CharacterMaster.
        m_Characters = (List<MasterData.CharacterMaster>)StaticMonoBehaviour<MasterDataManager>.instance.MasterRecords[MasterType.CHARACTER];
        m_FrontCharacters = LoadCharacters(CharacterType.FRONT);
		m_SubCharacters = LoadCharacters(CharacterType.SUB);

		m_Proxy = StaticMonoBehaviour<UserDataManager>.instance.Proxy;

		SetupDropDowns();
	}

    void SetupDropDowns()
    {
        var frontOptions = m_FrontDD.options;
		// Options are appended after whatever the dropdown already holds, which is why selections
		// are offset by one.
		foreach ( var frontChara in m_FrontCharacters )
		{
			frontOptions.Add(new Dropdown.OptionData(frontChara.id + ":" + frontChara.name));
		}
        // When the current front character is not in the list, FindIndex gives -1, so the dropdown
        // value becomes 0, the leading option.
        int currentSelection = GetDropdownValueById(m_FrontCharacters, m_Proxy.FrontChara);
		m_FrontDD.value = currentSelection + 1;

		var subOptions = m_SubDD.options;
		foreach ( var subChara in m_SubCharacters )
		{
			subOptions.Add(new Dropdown.OptionData(subChara.id + ":" + subChara.name));
		}

        int currentSubSelection = GetDropdownValueById( m_SubCharacters, m_Proxy.SupportChara );
		m_SubDD.value = currentSubSelection + 1;


		var frontLvOpts = m_FrontLvDD.options;
		var subLvOpts = m_SubLvDD.options;
		// Adds one option per SKILL_LEVEL value except NONE, labelled with its numeric value. The
		// same labels go to both level dropdowns.
		foreach ( SKILL_LEVEL level in System.Enum.GetValues(typeof(SKILL_LEVEL)) )
		{
			if ( level == SKILL_LEVEL.NONE )
			{
				continue;
			}
			frontLvOpts.Add( new Dropdown.OptionData((int)level + "") );
			subLvOpts.Add( new Dropdown.OptionData((int)level + "") );
		}

		m_FrontLvDD.value = 1;
        m_SubLvDD.value = 1;
    }


    /// <summary>
    /// Keeps the master order of characters whose type matches the given CharacterType as an int.
    /// </summary>
    List<MasterData.CharacterMaster> LoadCharacters( CharacterType type )
    {
		var filteredCharas = 
			from x in m_Characters
			where x.type == (int)type
			select x;
		var charaList = new List<MasterData.CharacterMaster>();
		foreach ( var data in filteredCharas )
		{
			charaList.Add(data);
		}
		return charaList;
    }

    /// <summary>
    /// Returns the list position of the character with that id, or -1 if none matches.
    /// </summary>
    int GetDropdownValueById(List<MasterData.CharacterMaster> dataList, int id)
    {
    	return dataList.FindIndex((x)=>
    	{
    		return x.id == id;
    	});
    }

	/// <summary>
	/// Ignores its argument and reads the dropdown itself. Value 0 gives -1 and sends no update.
	/// </summary>
	public void OnFrontChange(int index)
    {
        m_FrontSelection = m_FrontDD.value - 1;
        if ( m_FrontSelection < 0 )
        {
        	return;
        }
        m_FrontCharacters[m_FrontSelection].Dump();
        int id = m_FrontCharacters[m_FrontSelection].id;
		StaticMonoBehaviour<UserDataManager>.instance.UpdateFrontChara(id);
    }

    /// <summary>
    /// Value 0 gives -1, which clears the support character by sending id 0.
    /// </summary>
    public void OnSubChange(int index)
    {
        m_SubSelection = m_SubDD.value - 1;
        if (m_SubSelection < 0)
            {
            // 協力者未設定の場合はvalue=0でOK
            int charaID = 0 ;
            StaticMonoBehaviour<UserDataManager>.instance.UpdateSupportChara(charaID);
            return;
        }
        m_SubCharacters[m_SubSelection].Dump();

		int id = m_SubCharacters[m_SubSelection].id;
		StaticMonoBehaviour<UserDataManager>.instance.UpdateSupportChara(id);
	}

	/// <summary>
	/// The dropdown value itself is stored as the skill level, so value 3 sets FrontSkillLv to 3.
	/// Value 0 is ignored.
	/// </summary>
	public void OnFrontLvChange(int idx)
	{
		if ( m_FrontLvDD.value <= 0 )
		{
			return;
		}
		m_Proxy.FrontSkillLv = m_FrontLvDD.value;
		Debug.Log("FrontLV:" + m_Proxy.FrontSkillLv);
	}
   	
	/// <summary>
	/// Same rule for the sub level: value 2 sets SubSkillLv to 2, and 0 changes nothing.
	/// </summary>
	public void OnSubLvChange(int idx)
	{
		if ( m_SubLvDD.value <= 0 )
		{
			return;
		}
		m_Proxy.SubSkillLv = m_SubLvDD.value;
		Debug.Log("SubLV:" + m_Proxy.SubSkillLv);
	}

}
