// Game server stand-in, gacha: the list of gachas on offer, a draw and the draw history.
// The lineup is the stand-in's own (below): a coin gacha (group 10) and a diamond gacha (group 20),
// each with a single and a ten draw. A draw spends its price (coins, or diamonds with the free ones
// spent first) and is refused when the user has too little; each drawn character is picked from the
// master's CharacterTable. A new one joins the user's characters; a duplicate adds one skill
// experience, or, when its skill is already at the top level, turns into hearts. Replies have the
// shapes that GashaListResponseParam, GashaDoVer2ResponseParam and GashaHistoryVer2ResponseParam read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Server
	{
		const int GACHA_PAY_COIN = 1001, GACHA_PAY_DIAMOND = 1002;
		const int GACHA_KIND_HEART = 110, GACHA_KIND_CHARACTER = 130;
		const int GACHA_MAX_SKILL_HEARTS = 10;

		sealed class GachaDef
		{
			public int Id, GroupId, Num, PaymentId, PaymentNum;
			public string Name, Description;
		}

		static readonly GachaDef[] Gachas =
		{
			new GachaDef { Id = 101, GroupId = 10, Num = 1, PaymentId = GACHA_PAY_COIN, PaymentNum = 100, Name = "ノーマルガチャ", Description = "コインで引けるガチャ" },
			new GachaDef { Id = 102, GroupId = 10, Num = 10, PaymentId = GACHA_PAY_COIN, PaymentNum = 1000, Name = "ノーマルガチャ", Description = "コインで引けるガチャ" },
			new GachaDef { Id = 201, GroupId = 20, Num = 1, PaymentId = GACHA_PAY_DIAMOND, PaymentNum = 5, Name = "プレミアムガチャ", Description = "ダイヤで引けるガチャ" },
			new GachaDef { Id = 202, GroupId = 20, Num = 10, PaymentId = GACHA_PAY_DIAMOND, PaymentNum = 50, Name = "プレミアムガチャ", Description = "ダイヤで引けるガチャ" },
		};

		/// <summary>Each user's draws, newest first (ApiData.GachaHistory).</summary>
		readonly Dictionary<UserState, List<object>> m_GachaHistory = new Dictionary<UserState, List<object>>();

		/// <summary>ApiData.GachaList, one entry per gacha.</summary>
		object Cmd_gasha_list(Call c)
		{
			UserState u = c.User;
			string from = Date(DateTime.Today.AddDays(-1)), to = Date(DateTime.Today.AddDays(30));
			return Gachas.Select(g => (object)new Dictionary<string, object>
			{
				["id"] = g.Id, ["group_id"] = g.GroupId, ["name"] = g.Name, ["description"] = g.Description, ["enabled"] = 1,
				["from_date"] = from, ["to_date"] = to, ["type"] = 0, ["num"] = g.Num, ["payment_id"] = g.PaymentId,
				["payment_num"] = g.PaymentNum, ["rate_group_id"] = 0, ["pickup"] = 0, ["event_id"] = 0, ["limit"] = 0, ["reset_type"] = 0,
				["num_do"] = 0, ["step"] = 0, ["max_step"] = 0, ["flag_first"] = 0, ["appeal_id"] = 0,
				["appeal_title"] = "", ["appeal_url"] = "", ["pickup_id_list"] = new List<object>(),
			}).ToList();
		}

		object Cmd_gasha_do_ver2(Call c)
		{
			UserState u = c.User;
			int id = c.Int("gasha_id");
			GachaDef g = Gachas.FirstOrDefault(x => x.Id == id);
			if (g == null) throw new CommandError(BAD_PARAMETER, "ガチャがありません: " + id);
			Pay(u, g);

			var characters = Master("CharacterTable");
			var results = new List<object>();
			var items = new List<object>();
			for (int i = 0; i < g.Num; i++)
			{
				var master = characters[m_Random.Next(characters.Count)];
				int charaId = Int(master, "id");
				Dictionary<string, object> result = GiveCharacter(u, charaId, master);
				int heart = (int)result["heart"];
				result["num"] = i + 1;
				result["obj_kind"] = 0;
				result["obj_id"] = 0;
				result["obj_value"] = 0;
				results.Add(result);
				items.Add(heart > 0
					? new Dictionary<string, object> { ["obj_kind"] = GACHA_KIND_HEART, ["obj_id"] = 0, ["obj_value"] = heart }
					: new Dictionary<string, object> { ["obj_kind"] = GACHA_KIND_CHARACTER, ["obj_id"] = charaId, ["obj_value"] = 1 });
			}

			if (!m_GachaHistory.ContainsKey(u)) m_GachaHistory[u] = new List<object>();
			m_GachaHistory[u].Insert(0, new Dictionary<string, object>
			{
				["gasha_id"] = g.Id, ["insert_date"] = Now(), ["item"] = items, ["name"] = g.Name, ["num"] = g.Num,
			});
			u.UpdateDate = DateTime.Now;
			return new Dictionary<string, object> { ["result"] = results, ["gift"] = new List<object>() };
		}

		object Cmd_gasha_history_ver2(Call c)
		{
			UserState u = c.User;
			return m_GachaHistory.TryGetValue(u, out List<object> history) ? history : new List<object>();
		}

		/// <summary>Takes the gacha's price from the user, or refuses the draw when the user has too little.</summary>
		static void Pay(UserState u, GachaDef g)
		{
			int price = g.PaymentNum;
			if (g.PaymentId == GACHA_PAY_COIN)
			{
				if (u.Coin < price) throw new CommandError(BAD_PARAMETER, "コインが足りません");
				u.Coin -= price;
				return;
			}
			SpendDiamonds(u, price, BAD_PARAMETER);
		}

		/// <summary>
		/// Gives a character as a draw does and answers the part of ApiData.GachaResult that tells what
		/// came of it (chara_id, exist, heart and the skill fields): a new one joins the user's characters;
		/// a duplicate adds one skill experience, or, when its skill is already at the top level, turns
		/// into hearts. master is the character's row of CharacterTable (read only for a new one).
		/// </summary>
		Dictionary<string, object> GiveCharacter(UserState u, int charaId, Dictionary<string, object> master)
		{
			int topSkill = Master("ExpSkillTable").Max(r => Int(r, "lv"));
			UserCharacterState ch = u.Characters.Find(x => x.MasterId == charaId);
			int exist = ch == null ? 0 : 1, heart = 0, lvup = 0;
			if (ch == null) u.Characters.Add(ch = NewCharacter(master));
			else if (ch.SkillLevel >= topSkill)
			{
				heart = GACHA_MAX_SKILL_HEARTS;
				u.ExtHeart += heart;
			}
			else
			{
				int before = ch.SkillLevel;
				ch.SkillExp++;
				ch.SkillLevel = Master("ExpSkillTable").Where(r => Int(r, "exp") <= ch.SkillExp).Max(r => Int(r, "lv"));
				lvup = ch.SkillLevel > before ? 1 : 0;
			}
			return new Dictionary<string, object>
			{
				["chara_id"] = charaId, ["skill_exp"] = ch.SkillExp, ["skill_lv"] = ch.SkillLevel,
				["skill_lvmax"] = ch.SkillLevel >= topSkill ? 1 : 0, ["skill_lvup"] = lvup, ["heart"] = heart, ["exist"] = exist,
			};
		}
	}
}
