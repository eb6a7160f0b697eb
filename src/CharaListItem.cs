/*
 * One owned character in the party list. Init wires the button's tap and long-press events.
 * SetData runs each time the list assigns data to this item; it replaces the avatar under the
 * spawn point with a small avatar for the character's master ID and sets the level stars. A long
 * press passes that master ID to OnLongTap.
 */
using UnityEngine;
using ApiData;

/// <summary>
/// パーティー編成画面の所持キャラ一覧 (HorEndlessList) の1件
/// タップで選択中の枠に編成、長押しでキャラ詳細 (OnLongTap にはマスターIDを渡す)
/// </summary>
public class CharaListItem : HorEndlessListItem
{
	[SerializeField]
	private GameObject m_AvatarSpawnPoint;
	[SerializeField]
	private LevelStarWidget m_LevelStar;
	[SerializeField]
	private LongPressButton m_Button;

	public override void Init()
	{
		base.Init();
		// These calls add listeners rather than replacing them, so a second Init on the same item
		// would fire each handler twice.
		m_Button.onClick.AddListener(OnClickItem);
		m_Button.onLongPress.AddListener(OnLongPress);
	}

	public override void SetData(EndlessListItemData data, int dataIndex)
	{
		base.SetData(data, dataIndex);
		UserCharacter chara = ((CharaListItemData)data).CharaData;

		// 使い回された時は前のキャラを消してから載せる
		foreach (Transform t in m_AvatarSpawnPoint.transform)
		{
			// Destroy takes effect at the end of the frame, so the old avatar is still a child
			// while the new one is added.
			Destroy(t.gameObject);
		}
		GameObject avatar = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByUserCharaId(chara.master_id, AVATAR_SIZE.SMALL);
		UIUtil.AddChild(m_AvatarSpawnPoint, avatar);
		m_LevelStar.Setup(chara.level);
	}

	private void OnLongPress()
	{
		if (OnLongTap != null)
		{
			OnLongTap(((CharaListItemData)Data).CharaData.master_id);
		}
	}
}
