/*
 * Lists the available battles. Init reads the cached battle info from ApiDataManager and hides the
 * popup if there is none. For each entry it then picks a select action by game type and starts a
 * banner download. Each download, once finished, adds a BattleWidget under the list parent
 * carrying the banner and the action. Since widgets are added as downloads complete, their order
 * can differ from the list order.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ApiData;

public class PopupBattleList : UIPopup {

	private const string PREFAB_PATH = "Prefabs/UI/Widget/BattleWidget";
	[SerializeField]
	private Transform m_BattleListParent;

	//バトルリスト情報をキャッシュしておく
	List<BattleInfo> m_BattleInfo;

	public override void Init (Dictionary<string, object> _Data, Action<object> _CallBackOnDone) {
		base.Init (_Data, _CallBackOnDone);

		// バトルリスト情報。APIバッチが起動しているかどうか。最終更新時間。
		object obj = StaticMonoBehaviour<ApiDataManager>.instance.GetApiData (ApiDataEnum.BATTLE_INFO);
		if (obj == null) {
			Hide ();
			return;
		}

		// The cached object must be a List<BattleInfo>; the cast throws on any other type.
		m_BattleInfo = (List<BattleInfo>)obj;

		LoadBattleList ();
	}

	/// <summary>
	/// ApiDataManagerより取得したデータからバトルリスト情報を生成
	/// </summary>
	private void LoadBattleList() {

		foreach (BattleInfo info in m_BattleInfo) {

			// Game types not handled below leave the action null, and the widget is still added
			// with a null "onClick".
			Action onSelect = null;

			// バトルIDによって挙動を変える
			switch ((GameType)info.game_id) {
				case GameType.DEFAULT:
					onSelect = () => {
						PuzzleDataManager.StartPuzzle(GameType.DEFAULT);
						Hide();
					};
					break;

				case GameType.EVENT:
					onSelect = () => {
						UIManager.OnButtonEvent();
						Hide();

					};
					break;

				case GameType.ADVENT:
					onSelect = () => {
						// Unlike the other two cases, this opens the strong enemy list without
						// hiding the battle list.
						UIManager.ShowPopup ("PopupStrongEnemyList", null, null);
					};
					break;

				default:
					break;
			}

			// onSelect is declared inside the loop, so each lambda captures that entry's own
			// action.
			StartCoroutine (DownloadBanner (info.banner, (x) => AddBattleWidget (x, onSelect)));
		}
	}

	/// <summary>
	/// Battles the widget.
	/// </summary>
	/// <param name="banner">Banner.</param>
	/// <param name="onSelect">On select.</param>
	private void AddBattleWidget(Sprite banner, Action onSelect) {
		GameObject prefab = ResourceManager.LoadPrefab (PREFAB_PATH);
		UIUtil.AddChild (m_BattleListParent.gameObject, prefab);

		Dictionary<string, object> data = new Dictionary<string, object> ();

		// ボタン押下時の処理を登録
		data ["onClick"] = onSelect;
		data ["sprite"] = banner;

		prefab.GetComponent<BattleWidget> ().Init (data, null);
	}

	IEnumerator DownloadBanner(string url, Action<Sprite> onFinish) {

		DownLoadImageData downloadImageData = ImageDownLoader.download (url, "img");

		// Polls once per frame until the downloader reports it has finished.
		while (!downloadImageData.IsFinish) {
			yield return null;
		}

		Sprite bannerImage = null;

		// A failed download passes a null sprite to the callback, so the widget is still added
		// without a banner.
		if (downloadImageData.ImageTexture != null) {
			bannerImage = downloadImageData.convertSprite ();
		}

		if (onFinish != null) {
			onFinish (bannerImage);
		}

		downloadImageData = null;
	}
}
