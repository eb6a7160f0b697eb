/*
 * Draws one party slot card for the front character, one of the two helpers or the support
 * character, using the slot type and empty flag passed to Init, then fills it from the party ids
 * held by UserDataManager's proxy. SetupUI is the single rebuild path: it picks the slot-number
 * sprite, toggles widgets for the empty or filled layout, rebinds the tap handlers and loads the
 * avatar or thumbnail plus bonus text. Item use and outfit changes both end by calling SetupUI
 * again and then invoking the status-changed callback. m_MasterId records which character is
 * loaded, so an unchanged avatar is not rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// PartyChara
/// </summary>

public class PartyChara : UIWidget
{
  #region Serialize

    [SerializeField] private Image m_CharaIndexImage;
    [SerializeField] private Image m_BlockIcon;
    [SerializeField] private GameObject m_SupportIcon;
    [SerializeField] private Image m_SupportCharaIcon;
    [SerializeField] private Transform m_SDCharaSpawnPoint;
    [SerializeField] private GameObject m_TshirtButton;
    [SerializeField] private GameObject m_ItemButton;
    [SerializeField] private GameObject m_VoiceButton;
    [SerializeField] private GameObject m_DetailButton;
    [SerializeField] private Text m_CharaBonusText;
    [SerializeField] private GameObject m_NoCharaSet;
    [SerializeField] private GameObject m_EditingIcon;
    [SerializeField] private Sprite m_NoSupportIconSprite;


    /// <summary>
    /// Slot-number sprites indexed by SetupCharaIndex: 0 for FRONT, SUB and any other type, 1 for
    /// HELPER1 and 2 for HELPER2, so this array needs at least three entries.
    /// </summary>
    [SerializeField] private Sprite[] m_CharaIndexSprites;
    /// <summary>
    /// Attribute sprites indexed directly by CharacterMaster.attribution, so every attribution
    /// value in master data needs an entry here.
    /// </summary>
    [SerializeField] private Sprite[] m_BlockSprites;

#endregion

#region Variable
    /// <summary>
    /// True when Init marks the slot empty; SetupFrontChara and SetupSupportChara also set it when
    /// the proxy holds no id for the slot.
    /// </summary>
    private bool m_IsUnset = false;
    private CharacterType m_Type;
    /// <summary>
    /// Id of the character currently drawn, 0 when none; compared with the proxy id so the avatar
    /// or thumbnail is rebuilt only on change, and passed to the voice, item, outfit and long-press
    /// handlers.
    /// </summary>
    private int m_MasterId = 0;
    private System.Action<int> m_OnTaped;
    private System.Action<int> m_OnLongPressed;
    private System.Action m_OnCharaStatusChanged;
    private LongPressButton m_LongPressButton;
#endregion
  
#region Unity Callback

    /// <summary>
    /// アイテム初期化
    /// </summary>
    public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
    {
      base.Init(_Data, _CallBackOnDone);

      // データ代入
      m_IsUnset = (bool)m_Data["isUnset"];
      // charatype is expected boxed as an int; as with the other keys, a value of another type
      // makes the cast throw InvalidCastException.
      m_Type = (CharacterType)(int)m_Data["charatype"];
      m_OnTaped = (System.Action<int>)m_Data["ontap"];
      m_OnLongPressed = (System.Action<int>)m_Data["onLongPress"];
      m_OnCharaStatusChanged = (System.Action)m_Data["onStatusChange"];
      // Tap and long press come from a LongPressButton on a child named TapArea, which must exist
      // or this call throws.
      m_LongPressButton = transform.Find("TapArea").GetComponent<LongPressButton>();
      SetupUI();
    }

  #endregion

  #region PrivateMethod

    private void SetupUI()
    {
      SetupCharaIndex();
      // A support slot reuses the empty placeholder but gives it the no-support sprite and copies
      // the support icon's position, size and scale, so it sits where the thumbnail would.
      if (m_Type == CharacterType.SUB)
      {
        var sprite = m_NoCharaSet.GetComponent<Image>();
        sprite.sprite = m_NoSupportIconSprite;
        sprite.rectTransform.anchoredPosition = m_SupportCharaIcon.rectTransform.anchoredPosition;
        sprite.rectTransform.sizeDelta = m_SupportCharaIcon.rectTransform.sizeDelta;
        sprite.rectTransform.localScale = m_SupportCharaIcon.rectTransform.localScale;
      }
      // A slot marked empty by Init shows only the placeholder and returns before events are
      // bound, so it does not react to taps.
      if (m_IsUnset)
      {
        ToogleUIByUnset();
        return;
      }

      ToogleUIByCharaType();
      // Events come before the image, which returns early for a slot with no character yet, so
      // an empty slot can still be tapped and filled.
      SetupEvents();
      SetupCharaImage();
    }

    /// <summary>
    /// Shows the placeholder when m_IsUnset is true; the thumbnail, avatar point, buttons and the
    /// block icon's parent show when it is false.
    /// </summary>
    private void ToogleUIByUnset()
    {
      m_NoCharaSet.SetActive(m_IsUnset);
      m_SupportCharaIcon.gameObject.SetActive(!m_IsUnset);
      m_SDCharaSpawnPoint.gameObject.SetActive(!m_IsUnset);
      m_TshirtButton.SetActive(!m_IsUnset);
      m_DetailButton.SetActive(!m_IsUnset);
      m_VoiceButton.SetActive(!m_IsUnset);
      m_ItemButton.SetActive(!m_IsUnset);
      m_BlockIcon.transform.parent.gameObject.SetActive(!m_IsUnset);
    }

    /// <summary>
    /// Filled layout: support slots show the support badge and thumbnail, other slots show the
    /// avatar point, slot number, voice and outfit buttons; SetupFrontChara later narrows the
    /// outfit and voice buttons.
    /// </summary>
    private void ToogleUIByCharaType()
    {
      m_NoCharaSet.SetActive(false);
      m_ItemButton.SetActive(true);
      bool isSupport = m_Type == CharacterType.SUB;
      m_SupportIcon.SetActive(isSupport);
      m_SupportCharaIcon.gameObject.SetActive(isSupport);
      m_SDCharaSpawnPoint.gameObject.SetActive(!isSupport);
      m_CharaIndexImage.gameObject.SetActive(!isSupport);
      m_VoiceButton.SetActive(!isSupport);
      m_SDCharaSpawnPoint.gameObject.SetActive(!isSupport);
      m_TshirtButton.SetActive(!isSupport);
      m_DetailButton.SetActive(true);
    }

    private void SetupCharaIndex()
    {
      int index = 0;
      switch (m_Type)
      {
        case CharacterType.HELPER1:
          index = 1;
          break;
        case CharacterType.HELPER2:
          index = 2;
          break;
        default:
          index = 0;
          break;
      }
      m_CharaIndexImage.sprite = m_CharaIndexSprites[index];
    }

    /// <summary>
    /// HELPER1 reads the proxy's BottomChara and HELPER2 its TopChara; FRONT and both helpers share
    /// the avatar path, while SUB uses the thumbnail path.
    /// </summary>
    private void SetupCharaImage()
    {
      switch (m_Type)
      {
        case CharacterType.FRONT:
          SetupFrontChara(StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontChara);
          break;
        case CharacterType.SUB:
          SetupSupportChara(StaticMonoBehaviour<UserDataManager>.instance.Proxy.SupportChara);
          break;
        case CharacterType.HELPER1:
          SetupFrontChara(StaticMonoBehaviour<UserDataManager>.instance.Proxy.BottomChara);
          break;
        case CharacterType.HELPER2:
          SetupFrontChara(StaticMonoBehaviour<UserDataManager>.instance.Proxy.TopChara);
          break;
        default:
          break;
      }
    }

    private void SetupFrontChara(int id)
    {
      // An id of 0 or less means the proxy has nobody in this slot, so the card switches to the
      // empty layout.
      if (id <= 0)
      {
        m_IsUnset = true;
        ToogleUIByUnset();
        return;
      }
      if (m_MasterId != id)
      {
        m_MasterId = id;
        // Existing children of the spawn point are destroyed before loading, so the previous
        // character's model does not stay beside the new one.
        foreach(Transform t in m_SDCharaSpawnPoint)
        {
          GameObject.Destroy(t.gameObject);
        }
        GameObject chara = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByUserCharaId(id, AVATAR_SIZE.LARGE);
        UIUtil.AddChildToFirst(m_SDCharaSpawnPoint.gameObject, chara);  
      }
      ApiData.UserCharacter userChara = StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterByMasterId(id);
      MasterData.CharacterMaster charaMaster = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(id);
      // Bonus is level times score_bonus divided by 1000, truncated by the int cast: level 12 with
      // score_bonus 500 gives about 6.0, shown as +6, and 6.9 would also show +6.
      float bonus = (userChara.level * ((charaMaster.score_bonus * 0.001f)));
      m_CharaBonusText.text = string.Format("+{0:0}", (int)bonus);
      m_BlockIcon.sprite = m_BlockSprites[charaMaster.attribution];
      // The outfit button shows only at this character's maximum level, and the voice button only
      // when voice_set_id contains VFX; both override what ToogleUIByCharaType set.
      bool isMax = StaticMonoBehaviour<MasterDataManager>.instance.IsFrontLevelMax(userChara.master_id, userChara.level);
      m_TshirtButton.SetActive(isMax);
      m_VoiceButton.SetActive(charaMaster.voice_set_id.Contains("VFX"));
    }

    /// <summary>
    /// Same flow as SetupFrontChara, but with a thumbnail image instead of a spawned avatar and
    /// without the outfit or voice buttons.
    /// </summary>
    private void SetupSupportChara(int id)
    {
      if (id <= 0)
      {
        m_IsUnset = true;
        ToogleUIByUnset();
        return;        
      }
      // The thumbnail is reloaded only when the id changes; bonus and attribute icon always refresh.
      if (m_MasterId != id)
      {
        m_MasterId = id;
        StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterThumbnailById(id, m_SupportCharaIcon);
      }
      ApiData.UserCharacter userChara = StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterByMasterId(id);
      MasterData.CharacterMaster charaMaster = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(id);
      float bonus = (userChara.level * ((charaMaster.score_bonus * 0.001f)));
      m_CharaBonusText.text = string.Format("+{0:0}", (int)bonus);
      m_BlockIcon.sprite = m_BlockSprites[charaMaster.attribution];
    }

    /// <summary>
    /// イベント初期化
    /// </summary>
    private void SetupEvents()
    {
      // Listeners are cleared first because SetupUI runs again after item use and outfit changes;
      // without this, each rebuild would add another handler and one tap would fire the callback
      // several times.
      m_LongPressButton.onClick.RemoveAllListeners();
      m_LongPressButton.onLongPress.RemoveAllListeners();
      m_LongPressButton.onClick.AddListener(
        ()=>{
          OnTap();
        }
      );
      m_LongPressButton.onLongPress.AddListener(
        ()=>{
          OnLongTap();
        }
      );
    }

  #endregion

  #region Public Method
    
    /// <summary>
    /// ボイスボタン
    /// </summary>
    public void OnClickVoice()
    {
      CharaWindow.OnClickVoiceBtn(CharacterType.FRONT, m_MasterId, StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(m_MasterId).rarity);
    }

    /// <summary>
    /// アイテムボタン
    /// </summary>
    public void OnClickItem()
    {
      // The item popup receives the character id under char and its evolution under evo; the
      // popup's result goes to OnItemUsed.
      Dictionary<string, object> itemData = new Dictionary<string, object>()
      {
        {"char", m_MasterId},
        {"evo", StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterByMasterId(m_MasterId).evolution}
      };
      UIManager.ShowPopup("PopupItemList", 
      itemData,
      (data) =>
      {
        OnItemUsed(data);
      });      
    }

    /// <summary>
    /// Rebuilds the card and notifies the owner only when the popup returns a dictionary whose
    /// StatusChanged entry is true; null, a missing key or false leave everything as it is.
    /// </summary>
    private void OnItemUsed(object data)
    {
      if (data == null)
      {
        return;
      }
      var dataResult = (Dictionary<string, object>)data;
      if (dataResult.ContainsKey("StatusChanged"))
      {
        bool flag = (bool)dataResult["StatusChanged"];
        if (flag)
        {
          SetupUI();
          if (m_OnCharaStatusChanged != null)
          {
            m_OnCharaStatusChanged();
          }
        }
      }
    }
  
    /// <summary>
    /// 衣装変更ボタン
    /// </summary>
    public void OnClickTshirt()
    {
      // The coroutine runs on this component, so deactivating or destroying the card's GameObject
      // stops it before AppealChanged can run.
      StartCoroutine(PartyEditModule.ChangeCharacterAppeal(m_MasterId, AppealChanged));
    }

    /// <summary>
    /// is Selected
    /// </summary>
    public void Select(bool flag)
    {
      m_EditingIcon.SetActive(flag);
    }

    private void OnTap()
    {
      if (m_OnTaped != null)
      {
        // Reports the slot index as the type value minus one, the same offset PartyEditModule
        // reverses by casting index + 1 back to CharacterType.
        m_OnTaped((int)m_Type - 1);
      }
    }

    public void OnLongTap()
    {
      if (m_OnLongPressed != null)
      {
        // Passes m_MasterId, which is 0 when no character has been loaded into this card.
        m_OnLongPressed(m_MasterId);
      }
    }

    private void AppealChanged()
    {
      // Clearing the id makes the next SetupFrontChara see a change, so the avatar is destroyed
      // and reloaded with the new outfit.
      m_MasterId = 0;
      SetupUI();
      if (m_OnCharaStatusChanged != null)
      {
        m_OnCharaStatusChanged();
      }
    }

  #endregion
}
