/*
 * Lists the strong-enemy events that have not yet ended, adding one StrongEnemyWidget per event
 * under m_EnemyListParent when the popup initializes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupStrongEnemyList : UIPopup
{
	private const string PREFAB_PATH = "Prefabs/UI/Widget/StrongEnemyWidget";

	[SerializeField]
	private Transform m_EnemyListParent;

	public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
	{
		base.Init (_Data, _CallBackOnDone);

		LoadStrongEnemyList ();
	}

	private void LoadStrongEnemyList(){
		int enemyCount = UserDataManager.instance.Proxy.AdventInfoList.Count;
		System.DateTime timeNow = System.DateTime.Now;
		
		for (int i = 0; i < enemyCount; ++i) {
			string endDate = UserDataManager.instance.Proxy.AdventInfoList [i].end_date;
			
			// An event whose end time equals the current time already counts as ended and is
			// skipped.
			System.DateTime timeEnd = System.DateTime.ParseExact (endDate, "yyyy-MM-dd HH:mm:ss", null);
			// 現在日時が終了時刻を越えた強敵は登録しない
			if (timeNow >= timeEnd) {
				continue;
			}
			
			GameObject obj = ResourceManager.LoadPrefab (PREFAB_PATH);
			UIUtil.AddChild (m_EnemyListParent.gameObject, obj);

			Dictionary<string, object> _data = new Dictionary<string, object>();
			// The index stays the position in the full AdventInfoList, so with event 0 ended and
			// event 1 open, the only widget gets index 1.
			_data ["index"] = i;
			obj.GetComponent<StrongEnemyWidget> ().Init (_data);
		}
	}
}
