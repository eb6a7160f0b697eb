/*
 * Builds in-memory master tables and two user snapshots so the result screen runs without a
 * server. GetUserDataProxy_ResultScene fills the master dictionary and calls MakeProxy twice with
 * the same character ids, for the states before and after play. Only the after proxy carries the
 * play outcome.
 */
using System.Collections.Generic;
using ApiData;
using MasterData;

/// <summary>
/// ローカルテスト用のデータ。サーバーに繋がずにリザルト画面を確認するために使う
/// </summary>
public static class TestHelper
{
	/// <summary>
	/// リザルト画面用のデータ。cached はプレイ前、proxy はプレイ後（フロントがレベル1→2、ユーザーがレベル1→2）
	/// </summary>
	public static void GetUserDataProxy_ResultScene(out UserDataProxy cached, out UserDataProxy proxy, out Dictionary<MasterType, object> master)
	{
		// Both ids feed the character master, the character set and the character list, so all
		// three agree.
		const int FRONT_ID = 1, SUPPORT_ID = 2;

		master = new Dictionary<MasterType, object>();
		master[MasterType.GLOBAL_DATA] = new List<GlobalDataMaster> { new GlobalDataMaster() };
		master[MasterType.SKILL] = new List<SkillMaster>();
		master[MasterType.CHARACTER] = new List<CharacterMaster> {
			new CharacterMaster { id = FRONT_ID, type = 1, rarity = 1, max_level = 30 },
			new CharacterMaster { id = SUPPORT_ID, type = 2, rarity = 1, max_level = 30 },
		};
		master[MasterType.ENEMY] = new List<EnemyMaster>();
		// Level thresholds: exp 50 falls in level 1 (0 to 99) and exp 150 in level 2 (100 to 299),
		// matching the before and after UserInfo below.
		master[MasterType.EXP_PLAYER] = new List<ExpPlayerMaster> {
			new ExpPlayerMaster { lv = 1, exp = 0, score_bonus = 1000 },
			new ExpPlayerMaster { lv = 2, exp = 100, score_bonus = 1010 },
			new ExpPlayerMaster { lv = 3, exp = 300, score_bonus = 1020 },
		};
		master[MasterType.EXP_SKILL] = new List<ExpSkillMaster>();
		master[MasterType.EXP_FRONT] = new List<ExpFrontMaster> {
			new ExpFrontMaster { lv = 1, exp = 0 },
			new ExpFrontMaster { lv = 2, exp = 100 },
			new ExpFrontMaster { lv = 3, exp = 300 },
		};
		master[MasterType.ITEM] = new List<ItemMaster>();

		// Coin rises from 1000 to 1300, the same 300 that ResultData reports as earned.
		cached = MakeProxy(new UserInfo { user_id = "1", name = "test", level = 1, exp = 50, coin = 1000 }, FRONT_ID, SUPPORT_ID);
		proxy = MakeProxy(new UserInfo { user_id = "1", name = "test", level = 2, exp = 150, coin = 1300 }, FRONT_ID, SUPPORT_ID);

		proxy.Enemies = new List<EnemyData> { new EnemyData { id = 1, hp = 1000, coin = 100 } };
		// The cached pair is the state before play (level 1, exp 50). In PuzzleCharacter the front
		// gains 100 exp and reaches level 2 with lvUp set, while the support gains 30 and stays at
		// level 1.
		proxy.CachedPuzzleChara = new PuzzleUserCharacter {
			front = new Front { id = FRONT_ID, chara_lv = 1, chara_exp = 50 },
			support = new Support { id = SUPPORT_ID, chara_lv = 1, chara_exp = 50 },
		};
		proxy.PuzzleCharacter = new PuzzleUserCharacter {
			front = new Front { id = FRONT_ID, lv = 2, exp = 150, lvUp = 1 },
			support = new Support { id = SUPPORT_ID, lv = 1, exp = 80 },
		};
		proxy.ResultData = new PuzzleResultData { score = 1200, coin = 300, high_score = 1200, high_score_renew = 1, bonus_score = 10, bonus_score_rate = 1 };
		proxy.PuzzleEventReward = new PuzzleChestReward();
		proxy.AdventGift = new PuzzleAdventGift();
	}

	static UserDataProxy MakeProxy(UserInfo info, int front, int support)
	{
		var data = new Dictionary<UserDataType, object>();
		data[UserDataType.INFO] = info;
		data[UserDataType.CHARACTER_SET] = new UserCharacterSet { front_chara_id = front, support_chara_id = support };
		data[UserDataType.CHARACTER_LIST] = new List<UserCharacter> {
			new UserCharacter { id = 1, master_id = front, master_type = 1, level = 2 },
			new UserCharacter { id = 2, master_id = support, master_type = 2, level = 1 },
		};
		return new UserDataProxy(data);
	}
}
