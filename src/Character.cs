/*
 * Fills or clears one character slot, which shows the character's small avatar, its score bonus,
 * an element icon and an event badge. Visible fills the slot from a master id, and Disable
 * destroys the avatar and returns the slot to its blank state. An ID of -1 together with IsBlank
 * marks an empty slot, and IsSameCharacterID compares against that ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Character : MonoBehaviour
{
    [SerializeField]
    private Image blankIcon;

    [SerializeField]
    private Text bonusValue;

    [SerializeField]
    private Image masuElement;

    [SerializeField]
    private Image bonusIcon;

    public int ID { get; set; }
    public bool IsBlank { get; private set; }

    private GameObject avatar;
	/// <summary>
	/// Every slot starts blank, with an ID of -1.
	/// </summary>
	void Awake () {
        ID = -1;
        IsBlank = true;
	}

    /// <summary>
    /// The avatar is shrunk to 80% and moved 70 units down inside the slot.
    /// </summary>
    private Vector3 fixScale = new Vector3 (0.8f, 0.8f, 0.0f);
    private Vector3 fixPosition = new Vector3 (0.0f, -70.0f, 0.0f);
    /// <summary>
    /// Returns this so calls can be chained. The user must own the character, since the avatar is
    /// loaded from the user's own record.
    /// </summary>
    public Character Visible(int id, Sprite elementIcon) {
        IsBlank = false;
        ID = id;
        ApiData.UserCharacter uc = StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterByMasterId (id);
        MasterData.CharacterMaster masterData = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (id);
        avatar = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByMasterId (uc.master_id, AvatarType.PLAYER, uc.evolution == 1, AVATAR_SIZE.SMALL);
        avatar.transform.SetParent (transform);
        avatar.transform.localScale = fixScale;
        avatar.transform.localPosition = fixPosition;

        // ボーナス値主
        bonusValue.text = string.Format ("+{0:0}", (int)(uc.level * (masterData.score_bonus * 0.001f)));

        // ボーナス値描画
        masuElement.enabled = true;
        //エレメントによってアイコン変更
        masuElement.sprite = elementIcon;

        // イベントキャラか判定
        ApiData.EventInfo eventInfo = GetEventInfo ();
        // The badge appears only when the character's event id equals the first event in the event
        // info.
        if (eventInfo != null && masterData.event_id == eventInfo.id) {
            bonusIcon.gameObject.SetActive (true);
        }
        else {
            bonusIcon.gameObject.SetActive (false);
        }
        // Moved to the first sibling so it draws behind the slot's icons and text.
        avatar.transform.SetAsFirstSibling();
        blankIcon.enabled = false;
        return this;
    }

    public void Disable() {

        // A slot that never loaded an avatar is left untouched, so its flags stay as they are.
        if (avatar == null) {
            return;
        }
        Destroy (avatar);
        blankIcon.enabled = true;
        masuElement.enabled = false;
        bonusIcon.gameObject.SetActive (false);
        bonusValue.text = string.Empty;
        ID = -1;
        IsBlank = true;
    }

    private ApiData.EventInfo GetEventInfo() {
        List<ApiData.EventInfo> eventInfo = (List<ApiData.EventInfo>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData (ApiDataEnum.EVENT_INFO);
        // A missing or empty event list means no event, and only the first entry is ever used.
        if (eventInfo == null || eventInfo.Count <= 0) {
            return null;
        }
        return eventInfo [0];
    }

    public bool IsSameCharacterID(int id) {
        return id == ID;
    }
}
