/*
 * Shows the missions one state at a time, cleared or not cleared, by filtering on IsClear into the
 * EndlessList. Init keeps the dictionary reference rather than a copy, so entries later added to
 * that same dictionary show up on the next refresh. The first switch to the cleared view fetches
 * from the server through the scene and refills only when that coroutine calls back; later
 * switches refill at once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ミッション一覧。未クリアとクリア済みを切り替えて表示する
/// </summary>
public class MissionList : MonoBehaviour
{
	[SerializeField]
	private EndlessList endlessList;

	private Dictionary<int, MissionListItemData> datas;
	private MissionListScene missionListScene;

	private bool IsShowClearData = false;
	private bool isFirstOpenClearList = true;// クリア済みリストは初回の切り替え時だけサーバから取得する

	public void Init(ref Dictionary<int, MissionListItemData> datas, MissionListScene missionListScene)
	{
		this.datas = datas;
		this.missionListScene = missionListScene;

		endlessList.Init(null);

		SetDataToList();
	}

	public void OnClick_Back()
	{
		missionListScene.BackToMenu();
	}

	/// <summary>
	/// 未クリアリストとクリア済みリストの切り替え
	/// </summary>
	public void OnClick_ShowChangeDataType()
	{
		IsShowClearData = !IsShowClearData;

		if (IsShowClearData && isFirstOpenClearList)
		{
			isFirstOpenClearList = false;
			// The callback ignores isSuccess, so the list is refilled even after a failed fetch.
			// The flag is already cleared, so the fetch is not tried again.
			StartCoroutine(missionListScene.GetMissionListFromServer(isSuccess => SetDataToList(), true));
		}
		else
		{
			SetDataToList();
		}
	}

	/// <summary>
	/// 表示中の種類のデータをリストに流し込む
	/// </summary>
	private void SetDataToList()
	{
		// The list is cleared first so rows from the other view do not pile up.
		endlessList.ClearAllItem();

		foreach (MissionListItemData data in datas.Values)
		{
			if (data.IsClear == IsShowClearData)
			{
				endlessList.AddData(data);
			}
		}
	}
}
