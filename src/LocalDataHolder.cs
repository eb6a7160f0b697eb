using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;


#if UNITY_EDITOR
using UnityEditor;
#endif

using MasterData;
using MiniJSON;

public class LocalDataHolder {

	//==================================================
	//	プロパティ
	//==================================================

	//読み込み完了ステータス
	public bool IsLoaded{
		get;
		private set;
	}

	//==================================================
	//	クラス変数
	//==================================================

	//マスターデータ文書
	private string[] m_MasterDataRaw;

	//==================================================
	//	定数＆変数
	//==================================================

	//マスターバンドル名
	private const string MASTER_BUNDLE = "master_data";

	//拡張子
	private const string EXTENSION = ".bytes";

	//WWWチェックフォーマット
	private const string CHECK_WWW_FORMAT = "://";

	//ローカルマスターディレクトリパス
	private string m_LocalDataPath = string.Format("{0}/Dummy/", Application.streamingAssetsPath);

	//マスターファイル一覧と同じな数
	private string[] m_MasterFileList =
	{
		"GlobalData",
		"SkillTable",
		"CharacterTable",
		"EnemyTable",
		"ExpPlayerTable",
		"ExpSkillTable",
		"ExpFrontTable",
		"ItemTable"
	};
	
	//マスタークラス一覧と同じな数
	private string[] m_MasterClassList =
	{
		"GlobalDataMaster",
		"SkillMaster",
		"CharacterMaster",
		"EnemyMaster",
		"ExpPlayerMaster",
		"ExpSkillMaster",
		"ExpFrontMaster",
		"ItemMaster"
	};


	//==================================================
	//	PUBLIC
	//==================================================

	//ロード
	public void Load(){
		//終了フラグ
		IsLoaded = false;

		CoroutineProcessor.Start (LoadAllMasterRawDataAsync());
	}

	//マスターローデータ
	public string GetRawMaster(MasterType masterData){
		return m_MasterDataRaw[(int)masterData];
	}

	//マスタークラスの参照を取得
	public string GetMasterClass(MasterType masterData){
		return "MasterData." + m_MasterClassList[(int)masterData];
	}


	//==================================================
	//	COROUTINE
	//==================================================

	//全部マスタローデータをロード
	private IEnumerator LoadAllMasterRawDataAsync() {
		string masterPath = string.Empty;
		int totalMasterTables = m_MasterFileList.Length;
		m_MasterDataRaw = new string[totalMasterTables];

		//データの取得
		for(int i = 0; i < totalMasterTables; ++i){

			//バンドルを取得
			var request = StaticMonoBehaviour<ResourceManager>.instance.LoadAssetBundle(MASTER_BUNDLE);
			while (!request.IsDone) {
				yield return 0;
			}

			//マスターロード
			var masterText = StaticMonoBehaviour<ResourceManager>.instance.LoadTextAsset(m_MasterFileList[i], MASTER_BUNDLE);
			m_MasterDataRaw[i] = masterText.text.Trim();

		}
		IsLoaded = true;
	}
}
