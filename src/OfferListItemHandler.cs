/*
 * Setup must run first: it stores the list handler and the row data and then calls SetupUI, so
 * subclasses can draw from m_Data, and OnOfferAction passes the row's friend_id to the handler.
 */
using UnityEngine;

/// <summary>
/// 師弟オファー一覧の1行の基底。行のフレンドデータを持ち、ボタンの操作を一覧のハンドラに送らせる
/// </summary>
public abstract class OfferListItemHandler : MonoBehaviour
{
	protected ApiData.TrainingRelationList m_Data;

	private OfferListHandler m_Handler;

	public void Setup(OfferListHandler handler, ApiData.TrainingRelationList data)
	{
		m_Handler = handler;
		m_Data = data;
		SetupUI();
	}

	protected abstract void SetupUI();

	/// <summary>
	/// 操作をサーバーに送り、成功したら OnActionComplete
	/// </summary>
	protected void OnOfferAction(SocialOptionDialogHandler.OfferType type)
	{
		m_Handler.SendOffer(m_Data.friend_id, type, OnActionComplete);
	}

	protected abstract void OnActionComplete();
}
