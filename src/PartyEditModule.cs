/*
 * Writes party slot changes into the user's party set and checks that set before it is saved. Slot
 * indexes map to CharacterType by casting index + 1, and EditParty, UpdatePartyData and
 * GetPartyCharaIdByIndex all share that mapping. EditParty swaps a character that already sits in
 * the party, and ValidatePartyData reports the first missing required slot in a popup.
 * ChangeCharacterAppeal is a coroutine that waits for the outfit request and then confirms the
 * change.
 */
using System.Reflection;
using ApiData;
using UnityEngine;

public class PartyEditModule
{
    #region Constants

 #region Field

    private const string PARTY_ERROR_TITLE = "パーティー編成";
    /// <summary>
    /// Error message template; {0} receives one of the slot labels defined below.
    /// </summary>
    private const string PARTY_ERROR_FORMAT = "{0}にキャラーが\n設定されていません";
    private const string FRONT = "1ST";
    private const string BOTTOM = "2ND";
    private const string TOP = "3RD";
    private const string SUPPORT = "SUPPORT";

#endregion
    
    #endregion

#region Public Method

    /// <summary>
    /// パーティー編成
    /// </summary>
    public void EditParty(int selectedIndex, UserCharacter charaData, System.Action callback)
    {
      // A negative index means no slot is selected, so nothing is written and the callback is not
      // called.
      if (selectedIndex < 0)
      {
        return;
      }
      // Current party ids in slot-index order (front, support, bottom, top), so the position
      // IsContains finds can be passed to UpdatePartyData as a slot index.
      int[] setupData = new int[]
      {
        StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontChara,
        StaticMonoBehaviour<UserDataManager>.instance.Proxy.SupportChara,
        StaticMonoBehaviour<UserDataManager>.instance.Proxy.BottomChara,
        StaticMonoBehaviour<UserDataManager>.instance.Proxy.TopChara
      };
      int idx = -1;
      IsContains(setupData, charaData.master_id, out idx);
      // If the character already sits in another slot, the two slots swap. With id 7 at index 2
      // and id 5 at the selected index 0, index 0 becomes 7 and index 2 becomes 5. The previous
      // occupant is read before either write.
      if (idx > -1)
      {
        int itemId = GetPartyCharaIdByIndex(selectedIndex);
        UpdatePartyData(selectedIndex, charaData.master_id);
        UpdatePartyData(idx, itemId);
      }
      else
      {
        UpdatePartyData(selectedIndex, charaData.master_id);
      }
      if (callback != null)
      {
        callback();
      }
    }

    /// <summary>
    /// パーティー編成保存
    /// </summary>
    private void UpdatePartyData(int index, int id)
    {
      // Each call changes one field of the proxy's party set and pushes the whole set through
      // UpdateUserData, so a swap makes two updates; an index whose type matches no case pushes
      // the set unchanged.
      var temp = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserPartyChara;
      switch ((CharacterType)(index + 1))
      {
        case CharacterType.FRONT:
          temp.front_chara_id = id;
          break;
        case CharacterType.SUB:
          temp.support_chara_id = id;
          break;
        case CharacterType.HELPER1:
          temp.bottom_chara_id = id;
          break;
        case CharacterType.HELPER2:
          temp.top_chara_id = id;
          break;
        default:
          break;
      }
      StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.CHARACTER_SET, temp);
    }    

    private int GetPartyCharaIdByIndex(int index)
    {
      int result = 0;
      switch ((CharacterType)(index + 1))
      {
        case CharacterType.FRONT:
          result = StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontChara;
          break;
        case CharacterType.SUB:
          result = StaticMonoBehaviour<UserDataManager>.instance.Proxy.SupportChara;
          break;
        case CharacterType.HELPER1:
          result = StaticMonoBehaviour<UserDataManager>.instance.Proxy.BottomChara;
          break;
        case CharacterType.HELPER2:
          result = StaticMonoBehaviour<UserDataManager>.instance.Proxy.TopChara;
          break;
        default:
          break;
      }
      return result;
    }

    /// <summary>
    /// Linear search that stops at the first match and leaves index at -1 when checkVal is absent.
    /// </summary>
    private void IsContains(int[] data, int checkVal, out int index)
    {
      index = -1;
      for (int i = 0; i < data.Length; i++)
      {
        if (data[i] == checkVal)
        {
          index = i;
          return;
        }
      }
    }

    /// <summary>
    /// パーティー編成中に保存可能かチェック
    /// </summary>
    public static bool ValidatePartyData(out UserCharacterSet setupCharas)
    {
      setupCharas = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserPartyChara;
      int unset = 0;
      // Sums every property except user_id by reflection, casting each value to int; a sum of 0 or
      // less means the set holds no character.
      PropertyInfo[] ps = setupCharas.GetType().GetProperties();
      foreach (PropertyInfo p in ps)
      {
        if (p.Name.Equals("user_id"))
        {
          continue;
        }
        object obj = p.GetValue(setupCharas, null);
        if (obj != null)
        {
          unset += (int)obj;
        }
      }
      if (unset <= 0 || StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontChara <= 0)
      {
        Helper.ShowPopupCommon(PARTY_ERROR_TITLE, string.Format(PARTY_ERROR_FORMAT, FRONT), null);
        return false;
      }
      // Required helper slots depend on how many FRONT-type characters the user owns: two or more
      // require the bottom slot, and three or more also require the top slot; owning any SUB-type
      // character requires the support slot.
      CharacterType type = CharacterType.FRONT;
      int helpCnt = StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterListByType((int)type).Count;
      if (helpCnt > 1)
      {
        if (StaticMonoBehaviour<UserDataManager>.instance.Proxy.BottomChara <= 0)
        {
          Helper.ShowPopupCommon(PARTY_ERROR_TITLE, string.Format(PARTY_ERROR_FORMAT, BOTTOM), null);
          return false;
        }
        if (helpCnt > 2 && StaticMonoBehaviour<UserDataManager>.instance.Proxy.TopChara <= 0)
        {
          Helper.ShowPopupCommon(PARTY_ERROR_TITLE, string.Format(PARTY_ERROR_FORMAT, TOP), null);
          return false;
        }
      }
      CharacterType supportType = CharacterType.SUB;
      int cnt = StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterListByType((int)supportType).Count;
      if (cnt > 0 && StaticMonoBehaviour<UserDataManager>.instance.Proxy.SupportChara <= 0)
      {
        Helper.ShowPopupCommon(PARTY_ERROR_TITLE, string.Format(PARTY_ERROR_FORMAT, SUPPORT), null);
        return false;
      }
      return true;
    }

    /// <summary>
    /// 衣装変更
    /// </summary>
    public static System.Collections.IEnumerator ChangeCharacterAppeal(int charaId, System.Action onFinish = null)
    {
      // Polls the request once a second until it is no longer busy. On failure the coroutine ends
      // with no popup and without calling onFinish; otherwise onFinish is handed to the
      // confirmation popup as its callback.
      var packet = StaticMonoBehaviour<UserDataManager>.instance.RequestChangeViewCharacterEvolution(charaId);
      while (packet.isBusy)
      {
        yield return new WaitForSeconds(1f);
      }
      yield return new WaitForEndOfFrame();
      
      if (!packet.isSucceeded)
      {
        yield break;
      }
      Helper.ShowPopupCommon("衣装変更", "衣装を変更しました", 
          () =>
          {
            if (onFinish != null)
            {
              onFinish();
            }
          });
    }

    #endregion
}
