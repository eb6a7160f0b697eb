/*
 * Fills one row of the received-offer list from m_Data and connects its cancel and approval
 * buttons to OnOfferAction with the matching offer type. When the base class reports that the
 * action is complete, the row hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReceivedListItemHandler : OfferListItemHandler 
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
	private Text txtOfferAccept;

	// Setup UI
	protected override void SetupUI()
	{

		// Each call adds another listener. The buttons are looked up by child name, so the row
		// prefab must contain children named ButtonCancel and ButtonApproval.
		Helper.FindChild<EffectButton>(transform, "ButtonCancel").onClickWhenEffectOver.AddListener(() =>
		{
			OnOfferAction(SocialOptionDialogHandler.OfferType.CANCEL);
		});
		
		Helper.FindChild<EffectButton>(transform, "ButtonApproval").onClickWhenEffectOver.AddListener(() =>
		{
			OnOfferAction(SocialOptionDialogHandler.OfferType.APPROVAL);
		});

		
		levelNum.Value = m_Data.level;
		charaNum.Value = m_Data.front_chara_level;
		txtName.text = m_Data.name;
		scoreNum.Value = m_Data.high_score;
		// The thumbnail is set only when the ResourceManager singleton exists. Otherwise the icon
		// keeps whatever sprite it already had.
		if (StaticMonoBehaviour<ResourceManager>.isInstantiated)
		{
			StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(m_Data.front_chara_id, m_Data.isEvole, icon);
		}
		
		// is_master decides which of two fixed labels the accept button shows.
		if (m_Data.is_master)
		{
			txtOfferAccept.text = "弟子になる";
		}
		else
		{
			txtOfferAccept.text = "師匠になる";
		}
	}
	
	// Complete
	protected override void OnActionComplete ()
	{
		gameObject.SetActive(false);
	}
}
