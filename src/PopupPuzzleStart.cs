/*
 * Shows the score bonus for the front and support characters and the front character's skill. The
 * OK and close choices go to callbacks taken from the popup's data. Init loads six attribute
 * sprites, reads onClickClose and onChangeScene, and calls SetData. SetBonusText fills one bonus
 * block per character and returns that character's record or null. SetSkillData uses the front
 * record. OnClose hides the popup, while OnOK leaves it open.
 */
using UnityEngine;
using System.Collections.Generic;
using MasterData;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// タイトル画面で出るポップアップです
/// ブーストリストの説明を見てください、です
/// </summary>
public class PopupPuzzleStart : UIPopup
{
	NoParameterDel onChangeScene;
	NoParameterDel onClickClose;

	#region Members
	[SerializeField] private EffectButton btnOk;
	[SerializeField] private EffectButton btnNO;

	[SerializeField] private RectTransform BonusTextMain;
	[SerializeField] private RectTransform BonusTextSupport;

	[SerializeField] private Text SkillName;
	[SerializeField] private RectTransform Skillblock_Value;
	[SerializeField] private Text SkillText;
	#endregion

	#region Member
	/// <summary>
	/// Attribute icons indexed by master_attribution, so attributions are expected to be 0 to 5.
	/// </summary>
	Sprite[] m_SpriteElement = new Sprite[6];
	/// <summary>
	/// Y position the main bonus block moves to when it is shown alone.
	/// </summary>
	float centerPosY = -190f; //表示を換える時にY座標移動させるばすスクロールバー
	#endregion

	#region override
	public override void Init (Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
	{
		base.Init (_Data, _CallBackOnDone);

		var AllSpriteElement = Resources.LoadAll<Sprite>("Texture/BlockType");
		for ( int i = 0 ; i < m_SpriteElement.Length ; i++ )
		{
			// Slot i gets the sprite named i_0, e.g. 2_0 for slot 2; a missing name leaves the
			// slot null.
			m_SpriteElement[i] = AllSpriteElement.FirstOrDefault ( s => s.name == i+"_0" );
		}

		onClickClose = Helper.GetFromDic<NoParameterDel>(_Data, "onClickClose");
		onChangeScene = Helper.GetFromDic<NoParameterDel>(_Data, "onChangeScene");

		SetData ();
	}
	#endregion



	#region Methods
	public void OnClose ()
	{
		// Hides before invoking onClickClose.
		Hide();
		if (onClickClose != null)
		{
			onClickClose();
		}
	}

	public void OnOK ()
	{
		// The OK button is switched off before onChangeScene runs, and the popup is not hidden
		// here.
		btnOk.enabled = false;
		if (onChangeScene != null)
		{
			onChangeScene();
		}
	}

	/// <summary>
	/// 必要な情報をセットする
	/// </summary>
	void SetData ()
	{
		var setedFront = SetBonusText ( BonusTextMain, UserDataManager.instance.Proxy.FrontChara, CharacterType.FRONT );
		var setedSupport = SetBonusText( BonusTextSupport, UserDataManager.instance.Proxy.SupportChara, CharacterType.SUB );
		// A null result means no support character record was found and its block was hidden, so
		// the main block moves to centerPosY.
		if ( setedSupport == null )
		{
			//後発を出さないので下げる
			BonusTextMain.anchoredPosition = new Vector2(BonusTextMain.anchoredPosition.x ,centerPosY);
		}

		SetSkillData ( setedFront );
	}

	/// <summary>
	/// メイン・サポート双方の属性が同じだったら合体させる
	/// </summary>
	void CheckMergeBonusText ( ApiData.UserCharacter front, ApiData.UserCharacter support )
	{
		// Different attributions leave both blocks unchanged. Equal ones put the summed bonus in
		// the main block, center it and hide the support block.
		if ( front.master_attribution != support.master_attribution ) return;
		//サポートを消してメインに加算する
		UnityEngine.UI.Text value = Helper.FindChild<UnityEngine.UI.Text>(BonusTextMain, "value");
		value.text = "+"+(GetScoreBonus(front) + GetScoreBonus(support));
		BonusTextMain.anchoredPosition = new Vector2(0,centerPosY);
		BonusTextSupport.gameObject.SetActive(false);
	}

	/// <summary>
	/// ボーナステキストを設定する
	/// </summary>
	ApiData.UserCharacter SetBonusText ( RectTransform rt, int charaID , CharacterType ct )
	{
		rt.gameObject.SetActive(true);
		var character = UserDataManager.instance.GetUserCharacterByMasterId ( charaID );
		// An unknown ID hides the block and returns null, which SetData treats as having no
		// support character.
		if ( character == null )
		{
			rt.gameObject.SetActive(false);
			return null;
		}

		//キャラの属性を取得
		Image element = Helper.FindChild<Image> ( rt, "element" );
		element.sprite = m_SpriteElement[character.master_attribution];

		//キャラのスコアボーナス計算
		Text value = Helper.FindChild<Text> ( rt, "value" );
		// The bonus is truncated to an integer, so 5.9 shows as +5.
		value.text = System.String.Format("+{0:0}",(int)GetScoreBonus ( character ));

		//キャラのサムネイルを取得
		Image thumb = Helper.FindChild<Image> ( rt, "thumb" );
		if ( ct == CharacterType.FRONT )
		{
			// Passes whether evolution is above 0 to the front thumbnail loader.
			ResourceManager.instance.SetupFrontThumbnailById ( charaID, character.evolution > 0, thumb );
		}
		else
		{
			ResourceManager.instance.SetupCharacterThumbnailById ( charaID, thumb );
		}

		return character;
	}

	/// <summary>
	/// スコアボーナスを計算する
	/// </summary>
	float GetScoreBonus (ApiData.UserCharacter chara )
	{
		var cm = MasterDataManager.instance.GetCharaById ( chara.master_id );
		// Worked example: level 20 with a score_bonus of 300 gives 20 × 0.3 = 6.
		return chara.level * (cm.score_bonus * 0.001f );
	}

	void SetSkillData ( ApiData.UserCharacter front )
	{
		var chara = MasterDataManager.instance.GetCharaById ( front.master_id );
		var skill = MasterDataManager.instance.GetSkillById ( chara.skill_id );
		SkillName.text = skill.name;

		int SkillCharge = 0;
		// Skill levels outside 1 to 6 leave SkillCharge at 0.
		switch ( front.skill_level )
		{
		case 1:	SkillCharge = skill.lv1_charge;	break;
		case 2:	SkillCharge = skill.lv2_charge;	break;
		case 3:	SkillCharge = skill.lv3_charge;	break;
		case 4:	SkillCharge = skill.lv4_charge;	break;
		case 5:	SkillCharge = skill.lv5_charge;	break;
		case 6:	SkillCharge = skill.lv6_charge;	break;
		}
		// A charge of 0 hides the block count and shows the always-active text; any other charge
		// is written into the value child.
		if ( SkillCharge == 0 )
		{
			Skillblock_Value.gameObject.SetActive ( false );
			SkillText.text = "常に発動";
			Skillblock_Value.gameObject.SetActive ( false );
		}
		else
		{
			Skillblock_Value.gameObject.SetActive ( true );
			SkillText.text = "ブロック消去で発動可能！";

			Skillblock_Value.FindChild<Text> ("value").text = SkillCharge.ToString();
		}
	}

	#endregion
}
