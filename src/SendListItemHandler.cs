/*
 * Fills one row of the sent-offer list from m_Data. A tap on the row's own EffectButton sends the
 * offer through OnOfferAction with the SEND type. When the base class reports completion, the row
 * hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class SendListItemHandler : OfferListItemHandler 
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

	// Setup UI
	protected override void SetupUI()
	{
		// The button component sits on this same GameObject rather than on a child. Each SetupUI
		// call adds another listener.
		gameObject.GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(()=>
		                     {
			OnOfferAction(SocialOptionDialogHandler.OfferType.SEND);
		});

		
		levelNum.Value = m_Data.level;
		charaNum.Value = m_Data.front_chara_level;
		txtName.text = m_Data.name;
		scoreNum.Value = m_Data.high_score;
		// The thumbnail is skipped when the ResourceManager singleton does not exist yet.
		if (StaticMonoBehaviour<ResourceManager>.isInstantiated)
		{
			StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(m_Data.front_chara_id, m_Data.isEvole, icon);
		}
	}
	
	// Complete
	protected override void OnActionComplete ()
	{
		gameObject.SetActive(false);
	}
}
