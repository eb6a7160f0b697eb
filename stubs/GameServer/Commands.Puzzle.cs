// Game server stand-in, puzzle battle: start (a heart is spent; the party, the enemies and
// the continue price), continue (diamonds buy more time) and finish (the score, the coins and the
// experience the run earned are kept). Each reply entry has the shape its response class in src/
// reads (PuzzleStartResponseParam, PuzzleContinueResponseParam, PuzzleFinishResponseParam).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Server
	{
		const int CONTINUE_DIAMOND = 5, CONTINUE_TIME = 10;
		/// <summary>Experience: one point per ten pieces cleared, five per experience piece.</summary>
		const int PIECES_PER_EXP = 10, EXP_PER_EXP_PIECE = 5;
		/// <summary>Position of the experience pieces in puzzle_finish's "special" list (time, coin, exp, score).</summary>
		const int SPECIAL_EXP = 2;

		/// <summary>Continues bought in the user's running puzzle (from puzzle_start to puzzle_finish).</summary>
		readonly Dictionary<UserState, int> m_PuzzleRuns = new Dictionary<UserState, int>();

		object Cmd_puzzle_start(Call c)
		{
			UserState u = c.User;
			if (u.ExtHeart > 0) u.ExtHeart--;
			else if (u.Heart > 0) u.Heart--;
			else throw new CommandError(BAD_PARAMETER, "ハートが足りません");
			m_PuzzleRuns[u] = 0;

			return new Dictionary<string, object>
			{
				["user"] = new Dictionary<string, object> { ["score_bonus"] = PlayerRow(u.Level, "score_bonus") },
				["chara"] = PartyJson(u, null),
				["enemy"] = Master("EnemyTable").Where(r => Int(r, "type") == 1).Select(r => (object)new Dictionary<string, object>
				{
					["id"] = Int(r, "id"), ["name"] = r["name"], ["coin"] = Int(r, "coin"), ["hp"] = Int(r, "hp"), ["chara_id"] = 0, ["evolution"] = 0,
				}).ToList(),
				["chest"] = new List<object>(),
				["continueInfo"] = new Dictionary<string, object> { ["diamond"] = CONTINUE_DIAMOND, ["time"] = CONTINUE_TIME },
			};
		}

		// Free diamonds are spent first.
		object Cmd_puzzle_continue(Call c)
		{
			UserState u = c.User;
			if (!m_PuzzleRuns.ContainsKey(u)) throw new CommandError(BAD_PARAMETER, "パズルが始まっていません");
			SpendDiamonds(u, CONTINUE_DIAMOND, BAD_PARAMETER);
			m_PuzzleRuns[u]++;
			return new Dictionary<string, object> { ["diamond"] = u.Diamond, ["free_diamond"] = u.FreeDiamond, ["continue_count"] = m_PuzzleRuns[u] };
		}

		object Cmd_puzzle_finish(Call c)
		{
			UserState u = c.User;
			if (!m_PuzzleRuns.Remove(u)) throw new CommandError(BAD_PARAMETER, "パズルが始まっていません");

			int score = c.Int("score"), coin = c.Int("coin");
			int pieces = Ints(c.Params, "piece").Sum();
			var special = c.Params.TryGetValue("special", out object s) && s is List<object> lists ? lists : new List<object>();
			int expPieces = special.Count > SPECIAL_EXP ? Ints(special[SPECIAL_EXP]).Sum() : 0;
			int exp = pieces / PIECES_PER_EXP + expPieces * EXP_PER_EXP_PIECE;

			u.Coin += coin;
			bool renew = score > u.HighScore;
			if (renew) u.HighScore = score;
			u.Exp += exp;
			u.Level = Master("ExpPlayerTable").Where(r => Int(r, "exp") <= u.Exp).Max(r => Int(r, "lv"));
			int rate = PlayerRow(u.Level, "score_bonus");

			return new Dictionary<string, object>
			{
				["chara"] = PartyJson(u, exp),
				["score"] = score, ["high_score"] = u.HighScore, ["high_score_renew"] = renew ? 1 : 0, ["coin"] = coin,
				["bonus_score_rate"] = rate, ["bonus_score"] = rate > 0 ? score - (int)((long)score * 1000 / rate) : 0,
				["point"] = 0, ["point_add"] = 0, ["point_rate"] = 0,
			};
		}

		int PlayerRow(int level, string key)
		{
			var row = Master("ExpPlayerTable").Find(r => Int(r, "lv") == level);
			return row == null ? 0 : Int(row, key);
		}

		/// <summary>
		/// ApiData.PuzzleUserCharacter: the party's slots that are set. With exp, each member gains it
		/// first (up to its master's max level) and the entry tells the new level and exp.
		/// </summary>
		Dictionary<string, object> PartyJson(UserState u, int? exp)
		{
			var party = new Dictionary<string, object>();
			var slots = new[] { ("front", u.FrontCharaId), ("support", u.SupportCharaId), ("bottom", u.BottomCharaId), ("top", u.TopCharaId) };
			foreach (var (slot, masterId) in slots)
			{
				UserCharacterState ch = u.Characters.Find(x => x.MasterId == masterId);
				if (masterId == 0 || ch == null) continue;
				int before = ch.Level;
				if (exp.HasValue)
				{
					var master = Master("CharacterTable").Find(r => Int(r, "id") == masterId);
					int maxLevel = master == null ? 1 : Int(master, "max_level");
					ch.Exp += exp.Value;
					ch.Level = Math.Min(maxLevel, Master("ExpFrontTable").Where(r => Int(r, "exp") <= ch.Exp).Max(r => Int(r, "lv")));
				}
				party[slot] = new Dictionary<string, object>
				{
					["id"] = masterId, ["skill_lv"] = ch.SkillLevel, ["skill_exp"] = ch.SkillExp, ["chara_lv"] = ch.Level, ["chara_exp"] = ch.Exp,
					["exp"] = ch.Exp, ["lv"] = ch.Level, ["lvUp"] = ch.Level > before ? 1 : 0, ["override_skill_id"] = 0,
				};
			}
			return party;
		}

		static IEnumerable<int> Ints(Dictionary<string, object> p, string key)
		{
			return p.TryGetValue(key, out object v) ? Ints(v) : Enumerable.Empty<int>();
		}

		static IEnumerable<int> Ints(object list)
		{
			return list is List<object> items ? items.Select(i => Convert.ToInt32(i)) : Enumerable.Empty<int>();
		}
	}
}
