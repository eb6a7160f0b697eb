/*
 * Builds the reward popup shown after play. DataPrepartion collects each non-zero reward into
 * m_RewardDict. SetupUI then picks a widget layout by how many rewards there are, spawns one
 * RewardWidget per slot and fills the event-point before and after texts. Both run before
 * base.Init, and SetupUI depends on m_RewardDict already being filled.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using ApiData;

public class PopupEventReward : UIPopup {

	#region PublicVariables
	[SerializeField]
	private GameObject m_RewardWidgetPrefab;

	[SerializeField]
	private GameObject[] m_SpawnPoints;

	[SerializeField]
	private Text m_PointBefore;

	[SerializeField]
	private Text m_PointAfter;

	[SerializeField]
	private Text m_PointAdd;

	[SerializeField]
	private Text m_PointRate;

	[SerializeField]
	private Image m_IconPoint;

	#endregion

	#region PrivateVariables

	/// <summary>
	/// Maps reward icons to amounts; only positive amounts get an entry.
	/// </summary>
	private Dictionary<REWARD_ICON, int> m_RewardDict;

	#endregion

	#region UIPopup Logic Methods

	public override void Init (Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
	{
		DataPrepartion();
		SetupUI();
		base.Init (_Data, _CallBackOnDone);
	}

	#endregion

	#region PrivateMethods

	private void DataPrepartion()
	{
		m_RewardDict = new Dictionary<REWARD_ICON, int>();

		PuzzleChestReward reward = UserDataManager.instance.Proxy.PuzzleEventReward;

		if (reward.diamond > 0) m_RewardDict[REWARD_ICON.DIAMOND] = reward.diamond;
		if (reward.coin > 0) m_RewardDict[REWARD_ICON.COIN] = reward.coin;
		if (reward.heart > 0) m_RewardDict[REWARD_ICON.HEART] = reward.heart;
		// The event entry adds the chest point to the result point, for example 50 + 300 = 350,
		// and exists when either one is positive.
		if (reward.point > 0 || UserDataManager.instance.Proxy.ResultData.point > 0) m_RewardDict[REWARD_ICON.EVENT] = reward.point + UserDataManager.instance.Proxy.ResultData.point;
	}

	private void SetupUI()
	{
		int count = m_RewardDict.Count;
		int index = count - 1;

		// With no rewards nothing is set up, including the point texts.
		if (index < 0)
			return;

		// Layouts are indexed by count − 1, so 3 rewards use m_SpawnPoints[2].
		AddWidgetsToSpawnPoint(m_SpawnPoints[index]);

		// setup money
		object dataobj = ApiDataManager.instance.GetApiData(ApiDataEnum.EVENT_POINT);
		int eventPoint = 0;
		if (dataobj != null)
		{
			eventPoint = ((EventPoint)dataobj).event_point;
		}
		PuzzleChestReward reward = UserDataManager.instance.Proxy.PuzzleEventReward;
		m_PointBefore.text = string.Format("{0:n0}", eventPoint);
		// The after value adds both point sources to the current EVENT_POINT, for example 1200 +
		// 50 + 300 → "1,550"; the n0 format adds group separators and no decimals.
		m_PointAfter.text = string.Format("{0:n0}", eventPoint + reward.point + UserDataManager.instance.Proxy.ResultData.point);
		ApiData.PuzzleResultData result = UserDataManager.instance.Proxy.ResultData;
		// The bonus texts are filled only when point_add is positive; otherwise they are blanked.
		if(result.point_add > 0)
		{
			m_PointAdd.text = "(+" + string.Format("{0:n0}", result.point_add) + ")";
			m_PointRate.text = "キャラボーナス" + result.point_rate + "%アップ中！";
		}
		else
		{
			m_PointAdd.text = string.Empty;
			m_PointRate.text = string.Empty;
		}

		List<EventInfo> eventDataList = (List<EventInfo>)ApiDataManager.instance.GetApiData(ApiDataEnum.EVENT_INFO);
        if(eventDataList != null && eventDataList.Count > 0 && eventDataList[0].icon_type > 0)
        {
			ResourceManager.instance.SetupPuzzleBg("pointIcon" + eventDataList[0].icon_type, m_IconPoint);
        }
	}

	/// <summary>
	/// Places one widget under each child of the chosen layout, with child i showing the i-th
	/// reward key, so the layout must not have more children than there are rewards.
	/// </summary>
	private void AddWidgetsToSpawnPoint(GameObject parent)
	{
		REWARD_ICON[] key = m_RewardDict.Keys.ToArray();
		int size = parent.transform.childCount;

		for(int i = 0; i < size; i++)
		{
            GameObject widget = ResourceManager.ClonePrefabAsChild(m_RewardWidgetPrefab, parent.transform.GetChild(i));

			Dictionary<string, object> data = new Dictionary<string, object>();
			data["Icon"] = key[i];
			data["Value"] = m_RewardDict[key[i]];

			widget.GetComponent<RewardWidget>().Init(data, null);

			widget.SetActive(true);
		}
	}

	#endregion
}
