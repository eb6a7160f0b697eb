/*
 * Shows the party confirmation popup before a puzzle starts, with four slots (front, support,
 * bottom and top characters), each giving an attribution icon, a score bonus, a thumbnail, a skill
 * name and a skill charge. Init loads the attribution sprites, reads two callbacks from the data
 * dictionary and then calls SetData. SetData resolves each slot's character through SetBonusText
 * and passes the returned character, or null, on to SetSkillData. OK disables its button and then
 * runs onChangeScene. Close hides the popup first and then runs onClickClose.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class PopupPuzzleStartAllParty : UIPopup {

	#region Delegated
	private NoParameterDel onChangeScene = null;
	private NoParameterDel onClickClose = null;
	#endregion

	#region SerializeField
	[SerializeField]
	EffectButton btnOk;

	[SerializeField]
	EffectButton btnNO;
	#endregion

	#region property
	[SerializeField]
	RectTransform BonusTextMain = null;

	[SerializeField]
	Text SkillName = null;

	[SerializeField]
	RectTransform Skillblock_Value = null;

	[SerializeField]
	RectTransform BonusTextBottom = null;

	[SerializeField]
	Text SkillNameBottom = null;

	[SerializeField]
	RectTransform SkillblockBottom_Value = null;

	[SerializeField]
	RectTransform BonusTextTop = null;

	[SerializeField]
	Text SkillNameTop = null;

	[SerializeField]
	RectTransform SkillblockTop_Value = null;

	[SerializeField]
	RectTransform BonusTextSupport = null;

	[SerializeField]
	Text SkillNameSupport = null;

	[SerializeField]
	RectTransform SkillblockSupport_Value = null;

	[SerializeField]
	Sprite m_NoFrontCharaSprite = null;
	#endregion

	#region Private member
	/// <summary>
	/// Holds six attribution icons indexed by attribution number, so master_attribution must be 0–5
	/// when it indexes this array.
	/// </summary>
	private Sprite[] m_SpriteElement = new Sprite[6];
	private float centerPosY = -190f;
	#endregion

	#region Public
	public override void Init(Dictionary<string,object> _Data , System.Action<object> _CallBackOnDone)
	{
		base.Init(_Data, _CallBackOnDone);

		Sprite[] allSprite = Resources.LoadAll<Sprite>("Texture/BlockType");
		// 属性画像のロードをしておく
		for (int i = 0; i < m_SpriteElement.Length; ++i) {
			// Each slot takes the sprite named "<index>_0", so slot 3 takes "3_0". A missing name
			// leaves that slot null.
			m_SpriteElement[i] = allSprite.FirstOrDefault(s => s.name == i.ToString () + "_0");
		}
				
		onClickClose = Helper.GetFromDic<NoParameterDel>(_Data , "onClickClose");
		onChangeScene = Helper.GetFromDic<NoParameterDel>(_Data , "onChangeScene");

		SetData();
	}

	public void OnClose() {
		Hide();

		if(onClickClose != null) {
			onClickClose();
		}
	}

	public void OnOK()	{
		// The button is switched off before the scene change, and nothing in this class switches
		// it back on.
		btnOk.enabled = false;
		if ( onChangeScene != null ) {
			onChangeScene();
		}
	}
	#endregion

	void SetData()
	{
		// SetBonusText has to run before SetSkillData for every slot, because it returns the
		// resolved character, or null for an empty slot, that the skill rows then use.
		ApiData.UserCharacter frontChara = SetBonusText(BonusTextMain , StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontChara, CharacterType.FRONT);
		ApiData.UserCharacter supportChara = SetBonusText(BonusTextSupport , StaticMonoBehaviour<UserDataManager>.instance.Proxy.SupportChara, CharacterType.SUB);
		ApiData.UserCharacter bottomChara = SetBonusText(BonusTextBottom , StaticMonoBehaviour<UserDataManager>.instance.Proxy.BottomChara, CharacterType.HELPER1);
		ApiData.UserCharacter topChara = SetBonusText(BonusTextTop , StaticMonoBehaviour<UserDataManager>.instance.Proxy.TopChara, CharacterType.HELPER2);

        SetSkillData(frontChara, SkillName, Skillblock_Value , CharacterType.FRONT);
        SetSkillData(bottomChara, SkillNameBottom, SkillblockBottom_Value , CharacterType.HELPER1);
        SetSkillData(topChara, SkillNameTop, SkillblockTop_Value , CharacterType.HELPER2);
        SetSkillData(supportChara, SkillNameSupport, SkillblockSupport_Value , CharacterType.SUB);
	}

	void CheckMergeBonusText(ApiData.UserCharacter front , ApiData.UserCharacter support )
	{
		// When front and support share an attribution, the main label shows the two bonuses summed
		// and moves to the centre (y = -190), and the support label is hidden. For example, 12.3 +
		// 4.5 shows "+16.8": float ToString keeps the decimals, unlike the integer format in
		// SetBonusText.
		if ( front.master_attribution != support.master_attribution ) return ;
		Text valueText;
		valueText = Helper.FindChild<Text>( BonusTextMain, "value" );
		valueText.text = "+" + (GetScoreBonus(front) + GetScoreBonus(support)).ToString();
		BonusTextMain.anchoredPosition = new Vector2( 0 , centerPosY );
		BonusTextSupport.gameObject.SetActive( false );
	}

	ApiData.UserCharacter SetBonusText( RectTransform rt , int charaID , CharacterType ct)
	{
		// Every call shows the slot again, which undoes the support-label hide that
		// CheckMergeBonusText applies.
		rt.gameObject.SetActive( true );
		Image img;
		Text text;
		ApiData.UserCharacter chara = StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterByMasterId( charaID );
		// With no owned character, the slot hides its icon, shows "+0" and the placeholder
		// thumbnail, and returns null so that SetSkillData shows the "not set" text.
		if ( chara == null )
		{
			img = Helper.FindChild<Image>( rt, "element" );
			img.gameObject.SetActive( false );
			text = Helper.FindChild<Text>( rt, "value" );
			text.text = string.Format("+0");
			img = Helper.FindChild<Image>( rt, "thumb" );
			img.sprite = m_NoFrontCharaSprite;
			return null;
		}
		img = Helper.FindChild<Image>( rt, "element" );
		img.sprite = m_SpriteElement[chara.master_attribution];
		text = Helper.FindChild<Text>( rt, "value" );
		// The cast truncates the bonus, so a bonus of 7.9 displays as "+7".
		text.text = string.Format("+{0:0}",(int)GetScoreBonus(chara));
		img = Helper.FindChild<Image>( rt, "thumb" );
		// The support slot uses the plain character thumbnail. The other slots use the front
		// thumbnail, which also takes the evolved flag.
		if ( ct == CharacterType.SUB )
		{
			StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterThumbnailById( charaID , img );
		}
		else
		{
			StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById( charaID , chara.evolution > 0 , img );
		}
		return chara;
	}

	float GetScoreBonus(ApiData.UserCharacter chara)
	{
		MasterData.CharacterMaster master = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById( chara.master_id );
		// The bonus is level × score_bonus / 1000. For example, level 30 with score_bonus 250
		// gives 30 × 0.25 = 7.5.
		return chara.level * (master.score_bonus * 0.001f );
	}


    void SetSkillData(ApiData.UserCharacter chara, Text skillName, RectTransform skillblock_Value, CharacterType ct)
    {
        if (chara != null)
        {
            MasterData.CharacterMaster master = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(chara.master_id);
            MasterData.SkillMaster skillMaster = StaticMonoBehaviour<MasterDataManager>.instance.GetSkillById(master.skill_id);
            skillName.text = skillMaster.name;
            int skill_charge = 0;
            // A skill level outside 1–6 leaves the charge at 0.
            switch (chara.skill_level)
            {
                case 1:
                    skill_charge = skillMaster.lv1_charge;
                    break;
                case 2:
                    skill_charge = skillMaster.lv2_charge;
                    break;
                case 3:
                    skill_charge = skillMaster.lv3_charge;
                    break;
                case 4:
                    skill_charge = skillMaster.lv4_charge;
                    break;
                case 5:
                    skill_charge = skillMaster.lv5_charge;
                    break;
                case 6:
                    skill_charge = skillMaster.lv6_charge;
                    break;
            }

            // The support slot never shows a charge value.
            if (ct == CharacterType.SUB)
            {
                skillblock_Value.gameObject.SetActive(false);
            }
            else
            {
                skillblock_Value.gameObject.SetActive(true);
                ex.FindChild<Text>(skillblock_Value, "value").text = skill_charge.ToString();
            }
        }
        else
        {
            // An empty slot leaves the charge block's active state as it was and only resets its
            // value to "0".
            skillName.text = "設定されていません。";
            ex.FindChild<Text>(skillblock_Value, "value").text = "0";
        }
    }

}
