/*
 * One mission row. SetData casts the data to MissionListItemData, writes the mission text and the
 * reward, and shows the clear sign when IsClear is true.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ミッション一覧の1行。ミッション文、報酬、クリア済みの印を表示する
/// </summary>
public class MissionListItem : EndlessListItem
{
	[SerializeField]
	private Text txtMission;
	[SerializeField]
	private Text txtReward;
	[SerializeField]
	private GameObject clearSign;

	public override void SetData(EndlessListItemData data, int dataIndex)
	{
		base.SetData(data, dataIndex);
		ApiData.MissionInfo mission = ((MissionListItemData)data).MissionInfo;
		txtMission.text = mission.text;
		// The reward name comes from PresentBoxList by kind and id; an obj_value of 100 gives
		// "<name> x 100".
		txtReward.text = PresentBoxList.ItemIconToName((ItemIcon)mission.obj_kind, mission.obj_id) + " x " + mission.obj_value;
		clearSign.SetActive(((MissionListItemData)data).IsClear);
	}
}
