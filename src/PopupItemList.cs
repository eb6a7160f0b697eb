/*
 * Lists the power-up items and how many of each the player holds, then opens PopupItemDetail for
 * the slot that is clicked. Init shows the enabled slots and starts RequestListItem. Once the user
 * item list arrives, createListItem fills the counts and enables slots the player owns.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using MasterData;
using ApiData;

public class PopupItemList : UIPopup {
	[ SerializeField ] private GameObject[] m_ItemPowerUp;
	[ SerializeField ] private Text[] m_NumHavePowerUp;

	private List<ItemMaster> m_ItemMaster;
	private List<ItemList> m_ListUserItem;

	private int m_TargetIdChar;
	private int m_TargetEvo;

	public override void Init( Dictionary<string, object> _Data, Action<object> _CallBackOnDone ) {
		base.Init(_Data, _CallBackOnDone);
		UIManager.ConnectionWait(true);

		m_ItemMaster = MasterDataManager.instance.GetItemMaster();

		for(int i = 0; i < m_ItemPowerUp.Length; i ++) {
			for(int j = 0; j < m_ItemMaster.Count; j ++) {
				// Slot i matches the master item with id i + 1, and is shown only if that item is
				// enabled.
				if(i + 1 == m_ItemMaster[j].id && m_ItemMaster[j].enabled == 1) {
					m_ItemPowerUp[i].SetActive(true);
				}
			}
		}

		m_TargetIdChar = int.Parse(_Data["char"].ToString());
		m_TargetEvo = int.Parse(_Data["evo"].ToString());
		Debug.Log("***** m_TargetIdChar : " + m_TargetIdChar);

		StartCoroutine(RequestListItem());
	}

	private IEnumerator RequestListItem() {
		int packetNumber = UserDataManager.instance.RequestListUserItem();
		while(UserDataManager.instance.IsBusy) {
			yield return new WaitForSeconds(1f);
		}
		yield return new WaitForEndOfFrame();

		// On failure the callback is cleared before Hide so that it is not invoked.
		if(!HTTP.PacketSuccession(packetNumber)) {
			m_CallBackOnDone = null;
			Hide();
			yield break;
		}

		createListItem();
	}

	private void createListItem() {
		m_ListUserItem = UserDataManager.instance.Proxy.UserItem;

		for(int i = 0; i < m_ItemPowerUp.Length; i ++) {
			// The limit comes from master entry i by position, while the held count is matched by
			// item_id i + 1.
			m_NumHavePowerUp[i].text = "0/" + m_ItemMaster[i].limit;

			for(int j = 0; j < m_ListUserItem.Count; j ++) {
				if(i + 1 == m_ListUserItem[j].item_id) {
					// Only items held in a count above zero make their slot clickable.
					if(m_ListUserItem[j].num > 0) {
						m_ItemPowerUp[i].GetComponent<Button>().interactable = true;

						m_NumHavePowerUp[i].text = m_ListUserItem[j].num + "/" + m_ItemMaster[i].limit;
					}
				}
			}
		}

		UIManager.ConnectionWait(false);
	}

	protected override void OnInitialized() {
		if(m_Data == null) {
			UIManager.ConnectionWait(false);
			m_CallBackOnDone = null;
			Hide();
		}
	}

	public override void Hide() {
		UIManager.ConnectionWait(false);
		m_CallBackOnDone = null;
		base.Hide();
	}

	public void OnClickItem(int index) {
		Debug.Log("-------------------------------------------------- PopupItemList.OnClickItem(index : " + index + ")");

		Dictionary<string, object> param = new Dictionary<string, object>();

		for(int i = 0; i < m_ListUserItem.Count; i ++) {
			if(index + 1 == m_ListUserItem[i].item_id) {
				param["id"] = m_ListUserItem[i].item_id;
				param["have"] = m_ListUserItem[i].num;
			}
		}
		param["char"] = m_TargetIdChar;
		param["evo"] = m_TargetEvo;

		// Hands the done callback on to PopupItemDetail and clears it here, so only the detail
		// popup reports back.
		UIManager.ShowPopup("PopupItemDetail", param, m_CallBackOnDone);

		UIManager.ConnectionWait(false);

		m_CallBackOnDone = null;
	}
}
