/*
 * Setup starts FetchList, which locks the parent popup, requests the chosen list, waits while
 * UserDataManager is busy, then unlocks. On success it clears that tab's rows and builds one row
 * per entry of the proxy's TrainingRequestList. Rows call SendOffer, which maps the offer type to
 * a server action and follows the same lock, wait, unlock steps before onComplete. ParentPopup
 * must be set before Setup or SendOffer is called.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 師弟オファー画面の一覧。選んだ一覧(フレンド・送信済み・受信済み)をサーバーから取って行を並べ、
/// 行の操作(オファーの送信・取り下げ・拒否・承認)をサーバーに送る
/// </summary>
public class OfferListHandler : MonoBehaviour
{
	// 行のプレハブ (TRAINING_OFFER_LIST 順)
	private static readonly string[] ITEM_PREFABS =
	{
		"Prefabs/UI/Widget/SendListItem",
		"Prefabs/UI/Widget/SendedListItem",
		"Prefabs/UI/Widget/ReceivedListItem"
	};

	// 行を並べる親 (TRAINING_OFFER_LIST 順)
	[SerializeField]
	private GameObject[] m_Contents;

	/// <summary>
	/// Both coroutines call SwitchLock on this, so it must not be null.
	/// </summary>
	public PopupTrainingOfferList ParentPopup { get; set; }

	// 師匠と弟子が上限に達している
	private bool m_IsMax = false;

	public void DoneMaxMasterAndRookie()
	{
		// Nothing here clears the flag, so it stays set for the life of this handler.
		m_IsMax = true;
	}

	public void Setup(TRAINING_OFFER_LIST type)
	{
		StartCoroutine(FetchList(type));
	}

	private IEnumerator FetchList(TRAINING_OFFER_LIST type)
	{
		// 通信中はタブの切り替えと閉じるを止める
		ParentPopup.SwitchLock(true);
		int packetNumber = UserDataManager.instance.RequestOfferList(type);
		// Waits one frame at a time while the manager is busy; the packet's result is checked
		// afterward.
		while (UserDataManager.instance.IsBusy)
		{
			yield return null;
		}
		// Unlocking before the success check means a failed request does not leave the popup
		// locked.
		ParentPopup.SwitchLock(false);
		if (!HTTP.PacketSuccession(packetNumber))
		{
			yield break;
		}

		// The type value picks both the content parent and the prefab, so both arrays must follow
		// TRAINING_OFFER_LIST order.
		GameObject content = m_Contents[(int)type];
		// Only this tab's old rows are destroyed, and Destroy takes effect at the end of the
		// frame.
		for (int i = content.transform.childCount - 1; i >= 0; i--)
		{
			Destroy(content.transform.GetChild(i).gameObject);
		}
		foreach (ApiData.TrainingRelationList data in UserDataManager.instance.Proxy.TrainingRequestList)
		{
			OfferListItemHandler item = ResourceManager.LoadPrefab(ITEM_PREFABS[(int)type]).GetComponent<OfferListItemHandler>();
			UIUtil.AddChild(content, item.gameObject);
			item.Setup(this, data);
		}
	}

	/// <summary>
	/// 行の操作をサーバーに送り、成功したら onComplete
	/// </summary>
	public void SendOffer(int friendId, SocialOptionDialogHandler.OfferType type, Action onComplete)
	{
		// 上限に達していたら、師弟を増やすオファーの送信と承認はしない
		if (m_IsMax && (type == SocialOptionDialogHandler.OfferType.SEND || type == SocialOptionDialogHandler.OfferType.APPROVAL))
		{
			// No close callback is passed, so nothing runs after the message is dismissed.
			Helper.ShowPopupCommon("師弟オファー", "師匠と弟子の人数が上限に達しています", null);
			return;
		}
		StartCoroutine(ExecOffer(friendId, ToAction(type), onComplete));
	}

	private IEnumerator ExecOffer(int friendId, TRAINING_OFFER_ACTION action, Action onComplete)
	{
		ParentPopup.SwitchLock(true);
		int packetNumber = UserDataManager.instance.SendRequestMasterOrRookie(friendId, action);
		while (UserDataManager.instance.IsBusy)
		{
			yield return null;
		}
		ParentPopup.SwitchLock(false);
		if (!HTTP.PacketSuccession(packetNumber))
		{
			yield break;
		}
		// onComplete runs only when the request succeeds, and it is called without a null check.
		onComplete();
	}

	private static TRAINING_OFFER_ACTION ToAction(SocialOptionDialogHandler.OfferType type)
	{
		switch (type)
		{
			case SocialOptionDialogHandler.OfferType.DELETE:
				return TRAINING_OFFER_ACTION.CANCEL_SENDED_OFFER;
			case SocialOptionDialogHandler.OfferType.CANCEL:
				return TRAINING_OFFER_ACTION.CANCEL_RECEIVED_OFFER;
			case SocialOptionDialogHandler.OfferType.APPROVAL:
				return TRAINING_OFFER_ACTION.ACCEPT_OFFER;
			// SEND, and any type not listed above, becomes SEND_OFFER.
			default:
				return TRAINING_OFFER_ACTION.SEND_OFFER;
		}
	}
}
