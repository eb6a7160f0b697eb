/*
 * Loads every master table once and then serves lookups from memory. MasterLoad starts a coroutine
 * that has LocalDataHolder read each table's raw text, then waits on its IsLoaded flag. For each
 * MasterType, LoadMaster parses that text as JSON and turns it into a List of the matching
 * MasterData class, chosen by reflection, and stores it in MasterRecords. IsReady turns true only
 * after every table is stored. The Get methods cast a MasterRecords entry back to its list type
 * and search it, so callers must wait for IsReady.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;
using UnityEngine;

using MasterData;
using MiniJSON;

public class MasterDataManager : StaticMonoBehaviour<MasterDataManager> {
	//==================================================
	//	プロパティ
	//==================================================

	//準備完了
	public bool IsReady{
		// False from MasterLoad until the last table is parsed; accessors used before then can hit
		// a null MasterRecords or a missing key.
		get;
		private set;
	}

	//マスターレコード
	public Dictionary<MasterType, object> MasterRecords
	{
		get;
		set;
	}
	//==================================================

	//==================================================
	//	クラス変数
	//==================================================

	//ローカルデータ操作
	private LocalDataHolder m_LocalDataHolder;

	//==================================================
	//	PUBLIC
	//==================================================

	//ゲーム中使う全部のマスターをロード
	public void MasterLoad(){

		//終了フラグ
		IsReady = false;

		//ロード開始
		StartCoroutine(LoadAllMasterData());
	}

	//==================================================
	//	COROUTINE
	//==================================================

	//ゲーム中使う全部のマスターをロード
	private IEnumerator LoadAllMasterData() {

		//マスターをロード担当
		if(m_LocalDataHolder == null){
			// The holder and the dictionary are created only on the first load; a later MasterLoad
			// reuses both and overwrites each entry.
			m_LocalDataHolder = new LocalDataHolder();
			MasterRecords = new Dictionary<MasterType, object>();
		}

		// Load resets IsLoaded to false before its own coroutine starts, so the loop below cannot
		// see a stale true from an earlier load.
		m_LocalDataHolder.Load();

		//完了までもら待ち
		while(m_LocalDataHolder.IsLoaded == false){
			// Polls every 0.1 seconds instead of every frame, since the holder only raises a flag
			// and has no callback.
			yield return new WaitForSeconds(0.1f);
		}

		//全部データをパーズ
		foreach(var masterType in Enum.GetValues(typeof(MasterType))){
			// Each enum value is cast to int inside LocalDataHolder to index its file and class
			// arrays, so the MasterType values must run 0 to 7 in the same order as those arrays.
			LoadMaster((MasterType)masterType);

			//処理が重いので一応、各生成後に1-2フレーム処理止めて、その他の処理クッション。
			yield return new WaitForEndOfFrame();
			// Two end-of-frame waits per table spread the parsing cost over frames; eight tables
			// add at least sixteen frame waits before IsReady.
			yield return new WaitForEndOfFrame();
		}

		//生成完了
		IsReady = true;
	}

	//マスターをロードし。キャッシュする
	void LoadMaster(MasterType masterType){
		string raw = m_LocalDataHolder.GetRawMaster(masterType);
		// The raw text must be a JSON array at the top level, since the result is cast to IList.
		var json = (IList)Json.Deserialize(raw);
		string masterClassName = m_LocalDataHolder.GetMasterClass(masterType);
		Type masterClassType = Utility.StringToType(masterClassName);
		// Builds List<T> for the resolved master class; for the skill table,
		// "MasterData.SkillMaster" gives List<SkillMaster>.
		Type masterTableType = MasterData.Utility.CreateGenericType(typeof(List<>), new Type[]{ masterClassType });
		// The accessors below cast this entry back to List<T>, so the parser's result must be that
		// exact list type.
		MasterRecords[masterType] = MasterTableUtil.ParseFromObject(json, masterTableType);
	}

	//==================================================
	//	マスターアクセスメソッド
	//==================================================

	//グローバルマスター情報
	public MasterData.GlobalDataMaster GetGlobalData(){
		// The cast gives null only when the stored entry itself is null; a missing key throws from
		// the dictionary indexer instead of reaching the check.
		List<MasterData.GlobalDataMaster> globalData = (List<MasterData.GlobalDataMaster>)MasterRecords[MasterType.GLOBAL_DATA];
		if(globalData == null){
			Debug.LogError("グローバルデータマスターが取得できない！");
			return null;
		}

		// The global table is read as a single row: the first element is returned, and an empty
		// list throws rather than returning null.
		return globalData[0];
	}

	//スキル情報
	public MasterData.SkillMaster GetSkillById(int id){
		List<MasterData.SkillMaster> SkillMaster = (List<MasterData.SkillMaster>)MasterRecords[MasterType.SKILL];
		if(SkillMaster == null){
			Debug.LogError("スキルマスターが取得できない！");
			return null;
		}

		// List.Find returns null when no row has this id, so callers must handle null as well as
		// the logged error case.
		return SkillMaster.Find(x=> x.id == id);
	}

	//キャラ情報
	public MasterData.CharacterMaster GetCharaById(int id){
		List<MasterData.CharacterMaster> charaMaster = (List<MasterData.CharacterMaster>)MasterRecords[MasterType.CHARACTER];
		if(charaMaster == null){
			Debug.LogError("キャラーマスターが取得できない！");
			return null;
		}

		return charaMaster.Find(x=> x.id == id);
	}

	//敵キャラ情報
	public MasterData.EnemyMaster GetEnemyById(int id){
		List<MasterData.EnemyMaster> EnemyMaster = (List<MasterData.EnemyMaster>)MasterRecords[MasterType.ENEMY];
		if(EnemyMaster == null){
			Debug.LogError("敵マスターが取得できない！");
			return null;
		}
		
		return EnemyMaster.Find(x=> x.id == id);
	}

	//プレイヤ経験値情報
	public MasterData.ExpPlayerMaster GetExpPlayerByLevel(int level){
		List<MasterData.ExpPlayerMaster> ExpPlayerMaster = (List<MasterData.ExpPlayerMaster>)MasterRecords[MasterType.EXP_PLAYER];
		if(ExpPlayerMaster == null){
			Debug.LogError("プレイヤ経験値マスターが取得できない！");
			return null;
		}
		
		// Matches on the lv column, not on a row index, so gaps or reordering in the table do not
		// shift results.
		return ExpPlayerMaster.Find(x=> x.lv == level);
	}

	//スキル経験値情報
	public MasterData.ExpSkillMaster GetExpSkillByLevel(int level){
		List<MasterData.ExpSkillMaster> ExpSkillMaster = (List<MasterData.ExpSkillMaster>)MasterRecords[MasterType.EXP_SKILL];
		if(ExpSkillMaster == null){
			Debug.LogError("スキル経験値マスターが取得できない！");
			return null;
		}
		
		return ExpSkillMaster.Find(x=> x.lv == level);
	}

	//現在のキャラ経験値に応じて、計算した現在のキャラ状態のマスターを返す
	public MasterData.ExpSkillMaster GetExpSkillByExpForNow(int exp){
		List<MasterData.ExpSkillMaster> ExpSkillMaster = (List<MasterData.ExpSkillMaster>)MasterRecords[MasterType.EXP_SKILL];
		if(ExpSkillMaster == null){
			Debug.LogError("スキル経験値マスターが取得できない！");
			return null;
		}

		// Expects rows sorted by ascending exp and returns the row whose exp band contains the
		// value. With exps 0, 100, 300: exp 150 returns the 100 row, exp 100 returns the 100 row,
		// and exp 500 returns the last row.
		for(int i = 0; i < ExpSkillMaster.Count; i++){
			if(exp == ExpSkillMaster[i].exp){
				return ExpSkillMaster[i];
			}
			else if(exp < ExpSkillMaster[i].exp){
				// With an exp below the first row's exp this reads index -1 and throws, so exp
				// must be at least that first value.
				return ExpSkillMaster[i - 1];
			}
			else if(ExpSkillMaster[ExpSkillMaster.Count - 1].exp <= exp){
				return ExpSkillMaster[ExpSkillMaster.Count - 1];
			}
		}
		// Reached only when the table is empty.
		return null;
	}

	//フロントキャラ経験値情報
	public MasterData.ExpFrontMaster GetExpFrontByLevel(int level){
		List<MasterData.ExpFrontMaster> ExpFrontMaster = (List<MasterData.ExpFrontMaster>)MasterRecords[MasterType.EXP_FRONT];
		if(ExpFrontMaster == null){
			Debug.LogError("フロントキャラ経験値マスターが取得できない！");
			return null;
		}
		
		return ExpFrontMaster.Find(x=> x.lv == level);
	}

	//現在のキャラ経験値に応じて、計算した現在のキャラ状態のマスターを返す
	public MasterData.ExpFrontMaster GetExpFrontByExpForNow(int exp){
		List<MasterData.ExpFrontMaster> ExpFrontMaster = (List<MasterData.ExpFrontMaster>)MasterRecords[MasterType.EXP_FRONT];
		if(ExpFrontMaster == null){
			Debug.LogError("フロントキャラ経験値マスターが取得できない！");
			return null;
		}
		
		// Same band search as the skill version: with exps 0, 50, 200, exp 199 returns the 50 row
		// and exp 200 returns the 200 row.
		for(int i = 0; i < ExpFrontMaster.Count; i++){
			if(exp == ExpFrontMaster[i].exp){
				return ExpFrontMaster[i];
			}
			else if(exp < ExpFrontMaster[i].exp){
				return ExpFrontMaster[i - 1];
			}
			else if(ExpFrontMaster[ExpFrontMaster.Count - 1].exp <= exp){
				return ExpFrontMaster[ExpFrontMaster.Count - 1];
			}
		}
		return null;
	}

	//キャラクター情報の指定ID、指定レベルの現在のキャラはMAXレベルかどうか判断
	public bool IsFrontLevelMax(int id, int level){
		//キャラクター情報の指定IDが見つからなかったらfalse
		bool ret = false;

		// An unknown id gives null and leaves ret false; a level above max_level also gives false,
		// since only equality counts.
		MasterData.CharacterMaster charaMaster = GetCharaById (id);
		if (charaMaster != null) {
			//MAXレベルと現在のレベルが一緒かのチェックを返す
			ret = charaMaster.max_level == level;
		}
		return ret;
	}

	//アイテム情報
	public List<MasterData.ItemMaster> GetItemMaster(){
		List<MasterData.ItemMaster> ItemMaster = (List<MasterData.ItemMaster>)MasterRecords[MasterType.ITEM];
		
		if(ItemMaster == null){
			Debug.LogError("アイテムマスターが取得できない！");
			return null;
		}
		
		// Returns the cached list itself, so changes a caller makes to it show up in every later
		// call.
		return ItemMaster;
	}

	//factorを自由に拡張するかどうかのチェック
	public bool IsControlIdValidVFX( string id )
	{
		GlobalDataMaster master = GetGlobalData();
		if( master == null ) { return false; }

		// カンマ区切りを展開して配列化
		string ids = master.vfx_control_ids;
		// The ids are split on commas with no trimming: with "10,20", "20" matches, but with "10,
		// 20" only " 20" would match.
		string[] splittedIds = ids.Split(',');

		// Linq Contains does an exact, case-sensitive string comparison against each piece.
		return splittedIds.Contains( id );
	}
}
