/*
 * Builds the four party slots from the user's owned characters and passes slot taps, long presses
 * and status changes to the parent screen's handlers. parentClass must be set before Init, because
 * UpdateParty reads its methods. Saving first checks the party locally, then waits on the update
 * request. After that it stores the server's party in the screen's cache and rebuilds the slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// パーティー編成画面の編成枠
/// フロント・サポート・ボトム・トップの4枠 (PartyChara) を並べ、枠のタップと長押しを
/// PartySelectScreen に渡し、保存ボタンで編成をサーバーに送る
/// </summary>
public class PartyBox : UIWidget
{
	/// <summary>
	/// 枠。並びは PartyEditModule の枠Index (CharacterType - 1): フロント, サポート, ボトム, トップ
	/// </summary>
	[SerializeField]
	private PartyChara[] m_PartyCharas;

	/// <summary>
	/// 編成画面 (画面が Init より前に入れる。プレハブには持たない)
	/// </summary>
	[NonSerialized]
	public PartySelectScreen parentClass;

	public override void Init(Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
	{
		base.Init(_Data, _CallBackOnDone);
		UpdateParty();
		// 画面の選択中Indexは最初0 (フロント)
		SelectPartyMember(0);
	}

	/// <summary>
	/// 編成中の枠を表示
	/// </summary>
	public void SelectPartyMember(int index)
	{
		for (int i = 0; i < m_PartyCharas.Length; i++)
		{
			m_PartyCharas[i].Select(i == index);
		}
	}

	/// <summary>
	/// 今の編成 (Proxy.UserPartyChara) で各枠を作り直す
	/// </summary>
	public void UpdateParty()
	{
		UserDataManager userData = StaticMonoBehaviour<UserDataManager>.instance;
		int fronts = userData.GetUserCharacterListByType((int)CharacterType.FRONT).Count;
		int supports = userData.GetUserCharacterListByType((int)CharacterType.SUB).Count;
		// 使える枠は ValidatePartyData が求める枠と同じ: フロント型を2体持てばボトム、3体でトップ、
		// サポート型を持てばサポート。使えない枠は isUnset (タップ不可)
		bool[] usable = new bool[] { true, supports > 0, fronts > 1, fronts > 2 };
		Action<int> onTap = parentClass.OnTapPartyMember;
		Action<int> onLongPress = parentClass.OnLongPress;
		Action onStatusChange = parentClass.ReloadMembers;
		for (int i = 0; i < m_PartyCharas.Length; i++)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["isUnset"] = !usable[i];
			data["charatype"] = i + 1;
			data["ontap"] = onTap;
			data["onLongPress"] = onLongPress;
			data["onStatusChange"] = onStatusChange;
			m_PartyCharas[i].Init(data, null);
		}
	}

	/// <summary>
	/// 保存ボタン
	/// </summary>
	public void OnClickSave()
	{
		ApiData.UserCharacterSet party;
		// If the check fails, the method returns without sending a request.
		if (!PartyEditModule.ValidatePartyData(out party))
		{
			return;
		}
		StartCoroutine(SaveParty());
	}

	private IEnumerator SaveParty()
	{
		HTTPPacket packet = StaticMonoBehaviour<UserDataManager>.instance.UpdatePartyChracter();
		// The request is polled once a second, so the rest of the coroutine can run up to a second
		// after the response arrives.
		while (packet.isBusy)
		{
			yield return new WaitForSeconds(1f);
		}
		yield return new WaitForEndOfFrame();

		// On failure the slots and the selection keep their current state.
		if (!packet.isSucceeded)
		{
			yield break;
		}
		// サーバーから返った編成を、画面を出る時に書き戻す編成にする (以後の編集で変わらないよう複製)
		parentClass.UpdateCache(StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserPartyChara.Clone<ApiData.UserCharacterSet>());
		// The screen's index and the slot highlight are both reset to the front slot so they
		// agree.
		parentClass.ResetSelectionIndex();
		SelectPartyMember(0);
		UpdateParty();
	}
}
