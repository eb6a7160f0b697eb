/*
 * Unpacks the puzzle_start response and spreads it across shared state. Player, character, enemies
 * and chests go to the user data proxy. Continue, advent and intimidation data go to static fields
 * of PuzzleDataManager. Most optional sections, when absent, reset their targets to null or to an
 * empty list. When data saving is enabled and the tutorial is done, the result block is also
 * written to gamedata.json together with the current session settings.
 */
using UnityEngine;
using System.Collections;
using MasterData;
using ApiData;
using System;
using System.Collections.Generic;

public class PuzzleStartResponseParam : ResponseUnpack {

	public PuzzleStartResponseParam () : base() {}

	public override void Unpack (string json)
	{
		base.Unpack(json);

		UserDataProxy proxy = UserDataManager.instance.Proxy;
		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		IDictionary info = Utility.GetChildAsDict(jsonRet, "puzzle_start");
		IDictionary user = Utility.GetChildAsDict(info, "user");
		IDictionary chara = Utility.GetChildAsDict(info, "chara");
		IList enemy = Utility.GetChildAsList(info, "enemy");
		IList chest = Utility.GetChildAsList(info, "chest");
		IDictionary advent = Utility.GetChildAsDict(info, "advent");
		IDictionary continueInfo = Utility.GetChildAsDict(info, "continueInfo");
		IDictionary chage_up = Utility.GetChildAsDict(info, "charge_up");
		IDictionary time_loss = Utility.GetChildAsDict(info,"time_loss");

		Type userTask = Utility.StringToType("ApiData.PuzzleUserData");
		Type charaTask = Utility.StringToType("ApiData.PuzzleUserCharacter");
		Type enemyTask = Utility.StringToType("ApiData.EnemyData");
		Type chestTask = Utility.StringToType("ApiData.PuzzleChest");
		Type adventTask = Utility.StringToType("ApiData.Advent");
		Type continueTask = Utility.StringToType("ApiData.ContinueInfo");
		Type intimidationTask = Utility.StringToType("ApiData.IntimidationData");

		// Enemies and chests arrive as JSON arrays, so their element types are wrapped in List<>
		// at runtime for the generic parser.
		Type eneList = Utility.CreateGenericType(typeof(List<>), enemyTask);
		Type chestList = Utility.CreateGenericType(typeof(List<>), chestTask);

		proxy.PuzzleUser = (ApiData.PuzzleUserData)MasterTableUtil.ParseFromObject(user, userTask);
		proxy.PuzzleCharacter = (ApiData.PuzzleUserCharacter)MasterTableUtil.ParseFromObject(chara,charaTask);
		proxy.Enemies = (List<ApiData.EnemyData>)MasterTableUtil.ParseFromObject(enemy,eneList);
		// A missing chest array yields an empty list rather than null for readers of ChestData.
		if(chest == null)
		{
			proxy.ChestData = new List<PuzzleChest>();
		}
		else
		{
			proxy.ChestData = (List<PuzzleChest>)MasterTableUtil.ParseFromObject(chest, chestList);
		}

		// null error fix start
		if(proxy.PuzzleCharacter.bottom == null)
		{
			proxy.PuzzleCharacter.top = null;
		}
		// null error fix end

		if (continueInfo != null) {
			ContinueInfo info_ = (ContinueInfo)MasterTableUtil.ParseFromObject (continueInfo, continueTask);
			PuzzleDataManager.continueInfo = info_;

			Debug.Log ("*** continue info diamond : " + PuzzleDataManager.continueInfo.diamond);
			Debug.Log ("*** continue info time : " + PuzzleDataManager.continueInfo.time);

		} else {
			PuzzleDataManager.continueInfo = null;
		}

		// Order matters: this runs after the continueInfo block, so when advent data is present
		// its own continueInfo replaces the top-level one.
		if (advent != null) {
			Advent ad = (Advent)MasterTableUtil.ParseFromObject (advent, adventTask);
			PuzzleDataManager.AdventData = ad;
			PuzzleDataManager.continueInfo = ad.continueInfo;

			Debug.Log ("*** continue info diamond (from advent) : " + PuzzleDataManager.continueInfo.diamond);
			Debug.Log ("*** continue info time (from advent) : " + PuzzleDataManager.continueInfo.time);
		} else {
			PuzzleDataManager.AdventData = null;
		}

		// The old gamedata.json is deleted and rewritten from the result dictionary. Four values
		// are added first: the last game type (as an int), the difficulty, the heart count and the
		// retry id.
		if (StaticMonoBehaviour<MasterDataManager>.instance.GetGlobalData().IsSetDataSave && UserDataManager.instance.TutorialSystem.IsTutorialDone){
			Helper.DeleteDataFile("gamedata.json");

			jsonRet.Add("LastGameType",(int)PuzzleDataManager.LastGameType);
			jsonRet.Add("Difficulty",PuzzleDataManager.Difficulty);
			jsonRet.Add("NumHeart",PuzzleDataManager.NumHeart);
			jsonRet.Add("RetryUniqueGameId",PuzzleDataManager.RetryUniqueGameId);

			Helper.WriteDataFile(MiniJSON.Json.Serialize(jsonRet),"gamedata.json");
		}

		// charge_up creates a fresh Intimidation container, or sets it to null when absent. The
		// time_loss block below relies on this running first.
		if (chage_up != null) {
			// charge_up
			ApiData.IntimidationData puzzleStartChargeUp = (ApiData.IntimidationData)MasterTableUtil.ParseFromObject(chage_up, intimidationTask);
			PuzzleDataManager.IntimidationData = new ApiData.Intimidation ();
			PuzzleDataManager.IntimidationData.charge_up = puzzleStartChargeUp;
		} else {
			PuzzleDataManager.IntimidationData = null;
		}

		if (time_loss != null) {
			// time_loss
			Intimidation tmp;
			// Reuses the container made for charge_up so both parts are kept. With only time_loss
			// present, a new container holds just time_loss.
			if (PuzzleDataManager.IntimidationData != null) {
				tmp = PuzzleDataManager.IntimidationData;
			} else {
				tmp = new Intimidation();
			}
			ApiData.IntimidationData puzzleStartTimeLoss = (ApiData.IntimidationData)MasterTableUtil.ParseFromObject(time_loss, intimidationTask);
			tmp.time_loss = puzzleStartTimeLoss;
			PuzzleDataManager.IntimidationData = tmp;
		}
	}
}
