/*
 * Fills one row of the list of offers already sent, from m_Data. Its cancel button withdraws the
 * offer through OnOfferAction with the DELETE type. The button label depends on is_master. When
 * the base class reports completion, the row hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class SendedListItemHandler : OfferListItemHandler 
{
	// アイコン
	[SerializeField]
	private Image icon;
	
	// レベル
	[SerializeField]
	private NumberManager levelNum;
	
	// キャラレベル
	[SerializeField]
	private NumberManager charaNum;
	
	// ハイスコア
	[SerializeField]
	private NumberManager scoreNum;

	// マイルーム名
	[SerializeField]
	private Text txtName;
	
	// オファーボタンテキスト
	[SerializeField]
	private Text txtOfferCansel;

	// Setup UI
	protected override void SetupUI()
	{
		
		// The prefab needs a child named ButtonCancel. Any other button on the row is left
		// unwired.
		Helper.FindChild<EffectButton>(transform, "ButtonCancel").onClickWhenEffectOver.AddListener(() =>
		{
			OnOfferAction(SocialOptionDialogHandler.OfferType.DELETE);
		});

		
		
		levelNum.Value = m_Data.level;
		charaNum.Value = m_Data.front_chara_level;
		txtName.text = m_Data.name;
		scoreNum.Value = m_Data.high_score;
		// The thumbnail is set only when the ResourceManager singleton exists.
		if (StaticMonoBehaviour<ResourceManager>.isInstantiated)
		{
			StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(m_Data.front_chara_id, m_Data.isEvole, icon);
		}
		// is_master decides which of two fixed labels the withdraw button shows.
		if (m_Data.is_master)
		{
			txtOfferCansel.text = "師匠オファーを取り下げる";
		}
		else
		{
			txtOfferCansel.text = "弟子オファーを取り下げる";
		}
	}
	
	// Complete
	protected override void OnActionComplete ()
	{
		gameObject.SetActive(false);
	}
}
