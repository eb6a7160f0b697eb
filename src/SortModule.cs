/*
 * Filters the user's characters of one type by rarity, element and character group. The filter
 * settings live in three string dictionaries that a sort popup edits. SetupSort passes those
 * dictionaries to the popup and stores the popup's result. It then runs Sort, which hands the
 * filtered list to the callback.
 */
using ApiData;
using System;
using System.Collections.Generic;

public class SortModule
{
    /// <summary>
    /// Each dictionary maps an index key "0", "1" and so on to a flag string, and the value "0"
    /// marks that index for exclusion. The dictionaries start empty, so nothing is excluded at
    /// first.
    /// </summary>
    private Dictionary<string, string> sortRare = new Dictionary<string, string>();

    private Dictionary<string, string> sortElement = new Dictionary<string, string>();

    private Dictionary<string, string> sortCharacter = new Dictionary<string, string>();

	public void SetupSort(Action<List<UserCharacter>> callback, CharacterType editingType)
    {
        Dictionary<string, object> sortData = new Dictionary<string, object>();
        sortData["rare"] = sortRare;
        sortData["element"] = sortElement;
        sortData["character"] = sortCharacter;
        // The popup callback replaces all three dictionaries with the ones it returns, so later
        // Sort calls use the new settings.
        UIManager.ShowPopup("PopupSort", sortData, delegate (object obj)
        {
            Dictionary<string, object> resultData = (Dictionary<string, object>)obj;
            sortRare = (Dictionary<string, string>)resultData["rare"];
            sortElement = (Dictionary<string, string>)resultData["element"];
            sortCharacter = (Dictionary<string, string>)resultData["character"];
            Debug.LogError("HERE");
			Sort(editingType, callback);
        });
    }
	
	public void Sort(CharacterType editingType, Action<List<UserCharacter>> onSortDone)
    {
        List<int> sortRareList = ConvertToSortList(sortRare);
        List<int> sortElementList = ConvertToSortList(sortElement);
        List<int> sortCharacterList = ConvertToSortList(sortCharacter);
        List<UserCharacter> userSource = StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterListByType((int)editingType);
        List<UserCharacter> sortedSource = new List<UserCharacter>();
        int k = 0;
        int count = userSource.Count;
        while (k < count)
        {
            UserCharacter currentData = userSource[k];
            MasterData.CharacterMaster master = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(currentData.master_id);
            // A character is kept only if none of the three checks matches. For example, an
            // exclusion list of [1] for rarity drops every character of rarity 1.
            if (!sortRareList.Contains(master.rarity) &&
                !sortElementList.Contains(master.attribution) &&
                !ContainsCharacterID(sortCharacterList, master.control_id))
            {
                sortedSource.Add(currentData);
            }
            k++;
        }
        if (onSortDone != null)
        {
			onSortDone(sortedSource);
        }
    }

    private List<int> ConvertToSortList(Dictionary<string, string> dic)
    {
        // The keys must run "0" to Count-1, because any gap throws. For example,
        // {"0":"1","1":"0","2":"0"} gives [1, 2].
        string str = "0";
        List<int> sortList = new List<int>();
        int j = 0;
        int count = dic.Count;
        while (j < count)
        {
            string val = dic[j.ToString()];
            if (val == str)
            {
                sortList.Add(j);
            }
            j++;
        }
        return sortList;
    }

    private bool ContainsCharacterID(List<int> sortList, int control_id)
    {
        // Index 0 stands for every control_id above 5. With 0 in the list, such ids are excluded.
        // Without it, they are never excluded. Ids of 5 or less are matched directly against the
        // list.
        if (sortList.Contains(0))
        {
            if (control_id > 5)
            {
                return true;
            }
            return sortList.Contains(control_id);
        }
        else
        {
            if (control_id > 5)
            {
                return false;
            }
            return sortList.Contains(control_id);
        }
    }

}
