/*
 * Shows the bingo event's reward lists, one sheet at a time. Init starts a coroutine that fetches
 * the reward data for the first event and counts the sheets in each group. It then picks the group
 * the player is on. The half buttons switch groups, and the sheet and cursor buttons move between
 * sheets of that group. Each change ends in SetBingoReward, which clears the old rows and builds
 * new ones from the selected sheet.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class PopupBingoReward : UIPopup
{
    [SerializeField] private GameObject m_RewardCompBase = null;
    [SerializeField] private Text m_TxtLimit = null;
    [SerializeField] private ScrollRect m_ScrollView = null;
	[SerializeField] private GameObject m_ScrollViewContent = null;
	[SerializeField] private GameObject m_ObjBtnHalf = null;
	[SerializeField] GameObject[] m_BtnHalf = null;
    [SerializeField] GameObject[] m_BtnSheet = null;
    [SerializeField] Image m_ImgTitle = null;
    [SerializeField] Sprite[] m_SprTitle = null;

    public Sprite ItemIcon_Coin;
    public Sprite ItemIcon_Heart;
    public Sprite ItemIcon_Diamond;
	[SerializeField] Sprite[] ItemIcons;
    private GameObject m_Obj = null;

	/// <summary>
	/// Index into m_Group, not a group id, once the coroutine has finished. Before that it briefly
	/// holds the raw play_group_id.
	/// </summary>
	private int m_ViewGroup = 0;
    /// <summary>
    /// Zero-based position of the sheet within the current group. It also picks the title sprite
    /// and the sheet button.
    /// </summary>
    private int m_ViewSheet = 0;

	/// <summary>
	/// Maps each group_id, as a string, to how many sheets sheet_info holds for it. The cursor uses
	/// this count to wrap.
	/// </summary>
	Dictionary <string, int>		m_GroupInfo = null;
	/// <summary>
	/// Group ids in the dictionary's key enumeration order. Positions in this array line up with
	/// the m_BtnHalf entries.
	/// </summary>
	int []				m_Group = null;

    ApiData.EventBingoReward m_EventBingoReward = null;
    List<ApiData.EventInfo> m_EventInfo = null;
	MasterData.CharacterMaster m_Cm;

    //================================================================================
    //  初期化
    //================================================================================
    public override void Init(Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
    {
        // A null payload skips base.Init as well, so nothing is fetched or set up.
        if (_Data == null)
        {
            return;
        }

        m_ViewGroup = 0;
        m_ViewSheet = 0;
        StartCoroutine(GetListBingoReward());

        base.Init(_Data, _CallBackOnDone);
    }

    //================================================================================
    //  ビンゴ報酬リスト
    //================================================================================
    private System.Collections.IEnumerator GetListBingoReward()
    {
        this.m_EventInfo = (List<ApiData.EventInfo>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.EVENT_INFO);

        // Asks for the bingo rewards of the first entry in the event info list, so that list must
        // not be empty.
        var packet = UserDataManager.instance.RequestListBingoReward(this.m_EventInfo[0].id);

        // Retry loop: poll at one-second steps while busy, wait one frame, give up silently if the
        // packet is forced, otherwise send the request again until it succeeds.
        while (!packet.isSucceeded)
        {
            while (packet.isBusy) { yield return new WaitForSeconds(1); }

            yield return new WaitForEndOfFrame();

            if (packet.isForced) { yield break; }
            if (!packet.isSucceeded) { packet = UserDataManager.instance.RequestListBingoReward(this.m_EventInfo[0].id); }
        }

        this.m_EventBingoReward = StaticMonoBehaviour<UserDataManager>.instance.Proxy.ListEventBingoReward;

		this.m_GroupInfo = new Dictionary<string, int>();

        // Counts sheets per group. For example, sheets in groups 10, 10 and 20 give {"10": 2,
        // "20": 1}.
        for ( int check = 0 ; check < this.m_EventBingoReward.sheet_info.Count ; check ++ ){
			Debug.Log( "********** check " + check + " : group = " + this.m_EventBingoReward.sheet_info[check].group_id.ToString() + " / sheet = " + this.m_EventBingoReward.sheet_info[check].sheet_id.ToString() );
            if (!this.m_GroupInfo.ContainsKey(this.m_EventBingoReward.sheet_info[check].group_id.ToString())){
				Debug.Log( "***** new " + this.m_EventBingoReward.sheet_info[check].group_id.ToString() );
                this.m_GroupInfo.Add(this.m_EventBingoReward.sheet_info[check].group_id.ToString(), 1);
            } else {
				Debug.Log( "***** add " + this.m_EventBingoReward.sheet_info[check].group_id.ToString() + " + 1" );
                int v = this.m_GroupInfo[this.m_EventBingoReward.sheet_info[check].group_id.ToString()];
                v ++;
                this.m_GroupInfo[this.m_EventBingoReward.sheet_info[check].group_id.ToString()] = v;
            }
        }

		m_ViewSheet = 0;
        m_ViewGroup = this.m_EventBingoReward.play_group_id;
		m_Group = new int[this.m_GroupInfo.Count];
		int cnt = 0;

        foreach ( string id in this.m_GroupInfo.Keys )
        {
			Debug.Log( "*** " + id + " num : " + this.m_GroupInfo[id] );
			m_Group[cnt] = int.Parse(id);
			cnt++;
        }

		// With several groups the half buttons are shown and the group matching play_group_id is
		// selected through OnBtnHalf. If no group matches, nothing is drawn until a button is
		// pressed.
		if (1 < m_Group.Length) {
			this.m_ObjBtnHalf.SetActive(true);
			for (int i = 0; i < m_Group.Length; i++) {
				if (m_Group [i] == m_ViewGroup) {
					m_ViewGroup = i;
					this.OnBtnHalf (i);
					break;
				}
			}
		} else {
			// With a single group, the only slot is overwritten with play_group_id, so the sheet
			// lookup is always based on the group being played.
			m_ViewGroup = 0;
			m_Group [0] = this.m_EventBingoReward.play_group_id;
			this.SetBingoReward ();
		}
	}

	/// <summary>
	/// Selects group slot index, lights only its half button, and resets to the first sheet, which
	/// triggers a redraw through OnBtnSheet.
	/// </summary>
	public void OnBtnHalf(int index) {
		Debug.Log( "-------------------------------------------------- PopupBingoReward.OnBtnHalf(index : " + index + ")" );

		m_ViewGroup = index;
		for (int i = 0; i < this.m_BtnHalf.Length; i++) {
			this.m_BtnHalf [i].SetActive (false);
		}
		this.m_BtnHalf [m_ViewGroup].SetActive (true);

		this.m_ViewSheet = 0;
		this.OnBtnSheet (m_ViewSheet);
	}

    /// <summary>
    /// Selects sheet position index within the current group, lights only its sheet button and
    /// redraws. index must be valid for m_BtnSheet and m_SprTitle.
    /// </summary>
    public void OnBtnSheet(int index)
    {
		Debug.Log( "-------------------------------------------------- PopupBingoReward.OnBtnSheet(index : " + index + ")" );

        this.m_ViewSheet = index;

        for (int i = 0; i < this.m_BtnSheet.Length; i++) { this.m_BtnSheet[i].SetActive(false); }
        this.m_BtnSheet[this.m_ViewSheet].SetActive(true);

		this.SetBingoReward ();
    }

    public void OnBtnCursor(int index)
    {
		Debug.Log( "-------------------------------------------------- PopupBingoReward.OnBtnCursor(index : " + index + ")" );

        // Index 0 steps back and any other index steps forward, wrapping within the group's sheet
        // count. For example, with 3 sheets, going back from 0 gives 2 and going forward from 2
        // gives 0.
        if (index == 0){
			
            this.m_ViewSheet--;
            if (this.m_ViewSheet < 0){ this.m_ViewSheet = this.m_GroupInfo[this.m_Group[this.m_ViewGroup].ToString()] - 1; }
		} else {

			this.m_ViewSheet ++;
			if (this.m_GroupInfo[this.m_Group [this.m_ViewGroup].ToString()] <= this.m_ViewSheet){ this.m_ViewSheet = 0; }
		}
        this.SetBingoReward();
    }

    private void SetBingoReward(){
		Debug.Log( "-------------------------------------------------- PopupBingoReward.SetBingoReward() --- m_ViewSheet : " + m_ViewSheet );

		// Clears the previous sheet's rows and the completion row found by its name "compReward",
		// so redraws do not stack duplicates.
		foreach ( Transform n in this.m_ScrollViewContent.transform ){ GameObject.Destroy(n.gameObject); }
		if (this.m_RewardCompBase.transform.FindChild (("compReward")) != null) {
			GameObject.Destroy(this.m_RewardCompBase.transform.FindChild("compReward").gameObject);
		}

		m_ImgTitle.sprite = m_SprTitle [m_ViewSheet];

		// The sheet id is taken as the group id plus the sheet position plus one. For example,
		// group 10 at position 0 looks for sheet_id 11. After the search, index holds the list
		// position instead of the id.
		int index = m_Group [m_ViewGroup] + m_ViewSheet + 1;
		Debug.Log ("***** set sheet : " + index);
		bool found = false;

		for ( int pos = 0 ; pos < this.m_EventBingoReward.sheet_info.Count ; pos ++ ){
			if (index == this.m_EventBingoReward.sheet_info [pos].sheet_id) {
				Debug.Log ("*** sheet pos :" + pos );
				index = pos;
				found = true;
				break;
			}
		}

		// Without a matching sheet the deadline text is cleared and the lists stay empty.
		if (!found) { this.m_TxtLimit.text = ""; return; }

		// to_date must match "yyyy-MM-dd HH:mm:ss" exactly, or ParseExact throws. It is shown
		// without seconds.
		this.m_TxtLimit.text = "期限 : " + DateTime.ParseExact(this.m_EventBingoReward.sheet_info[index].to_date, "yyyy-MM-dd HH:mm:ss", null).ToString("yyyy/MM/dd HH:mm");

        List<ApiData.BingoReward> bingo_reward = this.m_EventBingoReward.sheet_info[index].bingo_reward;

        for ( int line = 0 ; line < bingo_reward.Count ; line ++ )
        {
            // One prefab per reward row. m_Obj only holds the row currently being filled.
            this.m_Obj = ResourceManager.LoadPrefab("Prefabs/UI/ListPart_BingoReward");
			// The kind picks which icon child is filled: kinds up to 120 use "icon", 150 uses
			// "icon_item", and 130 loads a character thumbnail. Any other kind leaves every icon
			// hidden.
			if (bingo_reward [line].obj_kind <= 120) {
				this.m_Obj.transform.FindChild ("icon").GetComponent<Image> ().sprite = GetSprite ((ItemIcon)bingo_reward [line].obj_kind, bingo_reward [line].obj_id);
				this.m_Obj.transform.FindChild ("txtContent").GetComponent<Text> ().text = PresentBoxList.ItemIconToName ((ItemIcon)bingo_reward [line].obj_kind, bingo_reward [line].obj_id);
				this.m_Obj.transform.FindChild ("icon").gameObject.SetActive (true);
			} else if (bingo_reward [line].obj_kind == 150) {
				this.m_Obj.transform.FindChild ("icon_item").GetComponent<Image> ().sprite = GetSprite ((ItemIcon)bingo_reward [line].obj_kind, bingo_reward [line].obj_id);
				this.m_Obj.transform.FindChild ("txtContent").GetComponent<Text> ().text = PresentBoxList.ItemIconToName ((ItemIcon)bingo_reward [line].obj_kind, bingo_reward [line].obj_id);
				this.m_Obj.transform.FindChild ("icon_item").gameObject.SetActive (true);
			} else if (bingo_reward [line].obj_kind == 130) {
				m_Cm = StaticMonoBehaviour<MasterDataManager> .instance.GetCharaById( bingo_reward [line].obj_id );
				// Character type 1 uses the front thumbnail, and all other types use the regular
				// character thumbnail.
				if (m_Cm.type == 1) {
					StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById (bingo_reward [line].obj_id, false, this.m_Obj.transform.FindChild ("icon_char").GetComponent<Image> ());
				} else {
					StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterThumbnailById (bingo_reward [line].obj_id, this.m_Obj.transform.FindChild ("icon_char").GetComponent<Image> ());
				}
				this.m_Obj.transform.FindChild ("icon_char").gameObject.SetActive (true);
				this.m_Obj.transform.FindChild ("txtContent").GetComponent<Text> ().text = m_Cm.name;
			}
            // The title shows the row index as the line count. Row 0 gets a different title below.
            this.m_Obj.transform.FindChild("txtTitle").GetComponent<Text>().text = line.ToString() + "列ビンゴ報酬";
            this.m_Obj.transform.FindChild("reward/txtCount").GetComponent<Text>().text = bingo_reward[line].obj_value.ToString();
            // A cleared reward shows the clear sign and the obtained background.
            if (bingo_reward[line].clear){ this.m_Obj.transform.FindChild("clearSign").gameObject.SetActive(true);
                this.m_Obj.transform.FindChild("bg/bgGet").gameObject.SetActive(true); }

			// Row 0 is the completion reward. It is moved under m_RewardCompBase at a fixed offset
			// and named so the next redraw can find and remove it. The other rows go into the
			// scroll list.
			if (line == 0) {
                this.m_Obj.transform.FindChild("txtTitle").GetComponent<Text>().text = "ビンゴコンプリート報酬";
				this.m_Obj.transform.SetParent(this.m_RewardCompBase.transform);
				this.m_Obj.transform.localScale = Vector3.one;
				this.m_Obj.transform.localPosition = new Vector3 (0f, -14f, 0);
				this.m_Obj.name = "compReward";
			} else {
				this.m_Obj.transform.SetParent(this.m_ScrollViewContent.transform);
				this.m_Obj.transform.localScale = Vector3.one;
				this.m_Obj.transform.localPosition = Vector3.zero;
				this.m_Obj.name = "reward" + line;
			}
        }
    }

	/// <summary>
	/// Maps a reward kind to a sprite. Item kinds use obj_id as a 1-based index into ItemIcons, and
	/// unknown kinds fall back to the coin icon.
	/// </summary>
	Sprite GetSprite( ItemIcon itemIcon, int obj_id )
	{
		switch (itemIcon) {
		case(ItemIcon.KIND_COIN):
			return ItemIcon_Coin;
		case(ItemIcon.KIND_HEART):
			return ItemIcon_Heart;
		case(ItemIcon.KIND_DIAMOND):
			return ItemIcon_Diamond;
		case(ItemIcon.KIND_ITEM):
			if (ItemIcons != null && ItemIcons.Length >= obj_id) {
				return ItemIcons [obj_id - 1];
			} else {
				return null;
			}
		}
		return ItemIcon_Coin;
	}
}
