// Game server stand-in, start: version check, title news, the tutorial gacha, account
// creation and login, the tutorial step, and the character list and party read after login.
// Each reply entry has the shape its response class in src/ reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServer
{
	public sealed partial class Server
	{
		/// <summary>Tutorial step a new account starts at: PUZZLE (the gacha and user creation are done).</summary>
		const int TUTORIAL_PUZZLE = 5;
		const int FRONT = 1, SUPPORT = 2;

		long m_NextUserId = 1001;
		int m_NextCharacterId = 1;

		// Nothing in the client reads this entry; the status around it is what counts.
		object Cmd_version_check(Call c) { return new Dictionary<string, object>(); }

		// Title banners and news: none are served.
		object Cmd_master_news(Call c) { return new List<object>(); }

		// The asset cache limit in MB (StartScreen offers a cache clear above it); asked for by a user.
		object Cmd_asset_cache_size(Call c)
		{
			UserState u = c.User;
			return new Dictionary<string, object> { ["limit"] = 1000 };
		}

		// The tutorial's first draw, before the user exists: one front character from the master.
		object Cmd_gasha_first(Call c)
		{
			var fronts = Master("CharacterTable").Where(r => Int(r, "type") == FRONT).ToList();
			var pick = fronts[m_Random.Next(fronts.Count)];
			return new Dictionary<string, object>
			{
				["chara_id"] = Int(pick, "id"), ["skill_exp"] = 0, ["skill_lv"] = 1, ["skill_lvmax"] = 0, ["skill_lvup"] = 0,
				["heart"] = 0, ["num"] = 1, ["exist"] = 0, ["obj_kind"] = 0, ["obj_id"] = 0, ["obj_value"] = 0,
			};
		}

		// Creates the account with the drawn front character and a starter support, bound to the App-Id.
		object Cmd_user_init(Call c)
		{
			int charaId = c.Int("chara_id");
			var front = Master("CharacterTable").Find(r => Int(r, "id") == charaId && Int(r, "type") == FRONT);
			if (front == null) throw new CommandError(BAD_PARAMETER, "キャラクターがありません: " + charaId);
			var support = Master("CharacterTable").Where(r => Int(r, "type") == SUPPORT).OrderBy(r => Int(r, "rarity")).First();

			DateTime now = DateTime.Now;
			var user = new UserState
			{
				UserId = m_NextUserId++, Uuid = c.AppId, CryptedUserId = RandomCode(10), TransferCode = RandomCode(8),
				Name = c.Str("name") ?? "プレイヤー", Coin = 1000, FreeDiamond = 50, TutorialStep = TUTORIAL_PUZZLE,
				HeartDate = now, LoginDate = now, InsertDate = now, UpdateDate = now,
				FrontCharaId = charaId, SupportCharaId = Int(support, "id"),
			};
			user.Characters.Add(NewCharacter(front));
			user.Characters.Add(NewCharacter(support));
			// A device that makes a new account leaves its old one.
			foreach (UserState old in m_Users.Where(u => u.Uuid == c.AppId)) old.Uuid = null;
			m_Users.Add(user);
			c.User = user;
			return new Dictionary<string, object>
			{
				["user_id"] = user.UserId, ["crypted_user_id"] = user.CryptedUserId, ["miladex_user_id"] = user.MiladexUserId,
			};
		}

		object Cmd_user_info(Call c)
		{
			UserState u = c.User;
			u.LoginDate = DateTime.Now;
			return UserInfoJson(u);
		}

		// step 0 (or none) reads the step; a higher one records it. The reply's step is a string.
		object Cmd_user_tutorial(Call c)
		{
			UserState u = c.User;
			int step = c.Int("step");
			if (step > 0) u.TutorialStep = step;
			return new Dictionary<string, object> { ["step"] = u.TutorialStep.ToString(CultureInfo.InvariantCulture) };
		}

		object Cmd_character_list(Call c)
		{
			UserState u = c.User;
			return u.Characters.Select(ch => (object)CharacterJson(u, ch)).ToList();
		}

		object Cmd_character_set(Call c)
		{
			UserState u = c.User;
			return new Dictionary<string, object>
			{
				["user_id"] = u.UserId, ["front_chara_id"] = u.FrontCharaId, ["support_chara_id"] = u.SupportCharaId,
				["bottom_chara_id"] = u.BottomCharaId, ["top_chara_id"] = u.TopCharaId,
			};
		}

		/// <summary>ApiData.UserInfo.</summary>
		Dictionary<string, object> UserInfoJson(UserState u)
		{
			const int BEGINNER_LEVEL = 10, ROOKIE_LIMIT = 20;
			return new Dictionary<string, object>
			{
				["user_id"] = u.UserId.ToString(CultureInfo.InvariantCulture), ["name"] = u.Name, ["level"] = u.Level, ["exp"] = u.Exp,
				["max_character"] = u.MaxCharacter, ["max_friend"] = u.MaxFriend, ["heart"] = u.Heart, ["ext_heart"] = u.ExtHeart,
				["heart_date"] = Date(u.HeartDate), ["coin"] = u.Coin, ["diamond"] = u.Diamond, ["free_diamond"] = u.FreeDiamond,
				["login_date"] = Date(u.LoginDate), ["insert_date"] = Date(u.InsertDate), ["update_date"] = Date(u.UpdateDate),
				["high_score"] = u.HighScore, ["crypted_user_id"] = u.CryptedUserId, ["mangaone_user_id"] = "",
				["transfer_code"] = u.TransferCode, ["is_beginner"] = u.Level < BEGINNER_LEVEL, ["beginner_level"] = BEGINNER_LEVEL,
				["rookie_limit"] = ROOKIE_LIMIT,
			};
		}

		/// <summary>ApiData.UserCharacter.</summary>
		static Dictionary<string, object> CharacterJson(UserState u, UserCharacterState ch)
		{
			return new Dictionary<string, object>
			{
				["id"] = ch.Id, ["user_id"] = u.UserId, ["level"] = ch.Level, ["exp"] = ch.Exp, ["skill_level"] = ch.SkillLevel,
				["skill_exp"] = ch.SkillExp, ["master_id"] = ch.MasterId, ["master_type"] = ch.Type, ["master_rare"] = ch.Rarity,
				["master_attribution"] = ch.Attribution, ["evolution"] = ch.Evolution,
			};
		}

		UserCharacterState NewCharacter(Dictionary<string, object> master)
		{
			return new UserCharacterState
			{
				Id = m_NextCharacterId++, MasterId = Int(master, "id"), Type = Int(master, "type"),
				Rarity = Int(master, "rarity"), Attribution = Int(master, "attribution"),
			};
		}

		string RandomCode(int length)
		{
			const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
			return new string(Enumerable.Range(0, length).Select(i => chars[m_Random.Next(chars.Length)]).ToArray());
		}

		static string Date(DateTime d) { return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
	}
}
