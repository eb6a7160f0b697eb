// Game server stand-in, events: one running bingo event whose dates come from the clock
// (EventStart), its points and the rewards on the way, its bingo sheets, its ranking by event
// points, its strong enemy (advent) and the battles the home screen offers. Points come in through
// AddEventPoint (what an event puzzle's finish adds). Each reply entry has the shape its response
// class in src/ reads (EventInfoResponseParam, EventPointResponseParam,
// EventNextRewardPointResponseParam, EventBingoInfoResponseParam, EventBingoRewardResponseParam,
// MyrankListEventResponseParam, RankingSetEventResponseParam, AdventInfoListResponseParam,
// BattleInfoResponseParam).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Server
	{
		const int EVENT_ID = 1, EVENT_TYPE_BINGO = 3, EVENT_DAYS = 7, SCHEDULE_ID = 1, RANKING_TOTAL_POINT = 1;
		const int ADVENT_ID = 1, ENEMY_STRONG = 2;
		const int GAME_DEFAULT = 0, GAME_EVENT = 2, GAME_ADVENT = 3;
		/// <summary>The bingo groups; a group's sheets are numbered group + 1, group + 2 (as PopupBingoReward counts).</summary>
		static readonly int[] BingoGroups = { 10, 20 };
		const int SHEETS_PER_GROUP = 2, BINGO_CELLS = 9, CELL_POINT = 100;
		/// <summary>The eight lines of the 3x3 sheet, by cell.</summary>
		static readonly int[][] BingoLines =
		{
			new[] { 0, 1, 2 }, new[] { 3, 4, 5 }, new[] { 6, 7, 8 }, new[] { 0, 3, 6 },
			new[] { 1, 4, 7 }, new[] { 2, 5, 8 }, new[] { 0, 4, 8 }, new[] { 2, 4, 6 },
		};
		/// <summary>The rewards on the way to the event's points: (points, obj_kind, obj_value).</summary>
		static readonly (int Point, int Kind, int Value)[] PointRewards = { (100, KIND_COIN, 500), (300, KIND_DIAMOND, 5), (1000, KIND_COIN, 3000) };

		/// <summary>One user's part in the event: points, the bingo group played, per group the sheet
		/// played and per sheet the points gathered while it was played.</summary>
		sealed class EventState
		{
			public int Point;
			public int PlayGroup = BingoGroups[0];
			public readonly Dictionary<int, int> PlaySheet = BingoGroups.ToDictionary(g => g, g => g + 1);
			public readonly Dictionary<int, int> SheetPoint = new Dictionary<int, int>();
		}

		readonly Dictionary<UserState, EventState> m_Events = new Dictionary<UserState, EventState>();

		/// <summary>When the event starts; it is announced a day before, runs EVENT_DAYS days and is shown a day longer.</summary>
		public DateTime EventStart { get; set; } = DateTime.Today.AddDays(-1);

		DateTime EventEnd { get { return EventStart.AddDays(EVENT_DAYS); } }

		bool EventListed { get { DateTime now = DateTime.Now; return EventStart.AddDays(-1) <= now && now < EventEnd.AddDays(1); } }

		EventState EventOf(UserState u)
		{
			EventState e;
			if (!m_Events.TryGetValue(u, out e)) m_Events[u] = e = new EventState();
			return e;
		}

		/// <summary>The event a call names (by "game_id" or "event_id"); any other is refused.</summary>
		EventState EventCall(Call c, string key)
		{
			if (c.Int(key) != EVENT_ID || !EventListed) throw new CommandError(BAD_PARAMETER, "イベントがありません");
			return EventOf(c.User);
		}

		/// <summary>
		/// Adds event points to the user (as an event puzzle's finish does): each point reward passed
		/// is given, the sheet being played gathers them too, each new bingo line on it gives its
		/// reward, and a full sheet gives the complete reward and moves on to the group's next sheet.
		/// </summary>
		public void AddEventPoint(UserState u, int point)
		{
			EventState e = EventOf(u);
			foreach (var r in PointRewards.Where(r => e.Point < r.Point && r.Point <= e.Point + point)) Give(u, (r.Kind, r.Value));
			e.Point += point;

			int sheet = e.PlaySheet[e.PlayGroup], before = SheetPoint(e, sheet);
			e.SheetPoint[sheet] = before + point;
			for (int line = Lines(before) + 1; line <= Lines(before + point); line++) Give(u, LineReward(line));
			if (!Cleared(before).All(x => x) && Cleared(before + point).All(x => x))
			{
				Give(u, LineReward(0));
				if (sheet < e.PlayGroup + SHEETS_PER_GROUP) e.PlaySheet[e.PlayGroup] = sheet + 1;
			}
		}

		static void Give(UserState u, (int Kind, int Value) reward)
		{
			if (reward.Kind == KIND_COIN) u.Coin += reward.Value;
			else u.FreeDiamond += reward.Value;
		}

		/// <summary>Line 0 is the sheet's complete reward (diamonds), line n the n-th line's (coins).</summary>
		static (int Kind, int Value) LineReward(int line) { return line == 0 ? (KIND_DIAMOND, 10) : (KIND_COIN, 100 * line); }

		static int SheetPoint(EventState e, int sheet) { int p; return e.SheetPoint.TryGetValue(sheet, out p) ? p : 0; }

		/// <summary>Cell i asks for (i + 1) * 100 points gathered on the sheet.</summary>
		static bool[] Cleared(int sheetPoint)
		{
			return Enumerable.Range(0, BINGO_CELLS).Select(i => sheetPoint >= (i + 1) * CELL_POINT).ToArray();
		}

		static int Lines(int sheetPoint)
		{
			bool[] cleared = Cleared(sheetPoint);
			return BingoLines.Count(l => l.All(i => cleared[i]));
		}

		static string Date(DateTime d, int days) { return Date(d.AddDays(days)); }

		// ApiData.EventInfo: the event while it is announced or shown (an empty list otherwise).
		object Cmd_event_info_v2(Call c)
		{
			UserState u = c.User;
			if (!EventListed) return new List<object>();
			string from = Date(EventStart), to = Date(EventEnd);
			return new List<object>
			{
				new Dictionary<string, object>
				{
					["id"] = EVENT_ID, ["type"] = EVENT_TYPE_BINGO, ["name"] = "ビンゴイベント", ["from_date"] = from, ["to_date"] = to,
					["info_start"] = Date(EventStart, -1), ["info_end"] = Date(EventEnd, 1),
					["normal_rate"] = 0, ["rare_rate"] = 0, ["rare2_rate"] = 0, ["event_rate"] = 0, ["event_opt"] = "10:50:100",
					["img_ver"] = 1, ["bg_ver"] = 1, ["current_schedule_id"] = SCHEDULE_ID, ["current_ranking_category"] = RANKING_TOTAL_POINT,
					["event_ranking_list"] = new List<object> { ScheduleJson() }, ["is_ranking_open"] = true, ["reward_category"] = RANKING_TOTAL_POINT,
					["pickup_chara_id"] = "", ["flag_mult_front"] = 0, ["icon_type"] = 0,
				},
			};
		}

		/// <summary>ApiData.EventRankingList / ApiData.Info: the one ranking, over the whole event.</summary>
		Dictionary<string, object> ScheduleJson()
		{
			return new Dictionary<string, object>
			{
				["event_id"] = EVENT_ID, ["schedule_id"] = SCHEDULE_ID, ["category"] = RANKING_TOTAL_POINT, ["name"] = "イベントポイントランキング",
				["enabled"] = 1, ["from_date"] = Date(EventStart), ["to_date"] = Date(EventEnd), ["ranking_state"] = 1,
			};
		}

		object Cmd_event_point(Call c)
		{
			EventState e = EventCall(c, "game_id");
			return new Dictionary<string, object> { ["game_id"] = EVENT_ID, ["event_point"] = e.Point, ["total_point"] = e.Point };
		}

		// The next point reward and the points still missing to it; null once all are passed.
		object Cmd_event_next_reward_point(Call c)
		{
			EventState e = EventCall(c, "game_id");
			var next = PointRewards.FirstOrDefault(r => r.Point > e.Point);
			if (next.Point == 0) return null;
			return new Dictionary<string, object>
			{
				["next_point_reward"] = new Dictionary<string, object>
				{
					["next_point"] = next.Point, ["rest_point"] = next.Point - e.Point, ["total_point"] = e.Point,
					["reward"] = new Dictionary<string, object> { ["obj_kind"] = next.Kind, ["obj_id"] = 0, ["obj_value"] = next.Value },
				},
			};
		}

		object Cmd_event_bingo_info(Call c) { return BingoInfoJson(EventCall(c, "event_id")); }

		object Cmd_event_bingo_change_sheet(Call c)
		{
			EventState e = EventCall(c, "event_id");
			int group = c.Int("group_id");
			if (!BingoGroups.Contains(group)) throw new CommandError(BAD_PARAMETER, "ビンゴがありません");
			e.PlayGroup = group;
			return BingoInfoJson(e);
		}

		/// <summary>ApiData.EventBingoInfo: the missions of the sheet being played.</summary>
		Dictionary<string, object> BingoInfoJson(EventState e)
		{
			int sheet = e.PlaySheet[e.PlayGroup];
			bool[] cleared = Cleared(SheetPoint(e, sheet));
			var comp = LineReward(0);
			return new Dictionary<string, object>
			{
				["bingo_info"] = Enumerable.Range(0, BINGO_CELLS).Select(i => (object)new Dictionary<string, object>
				{
					["clear"] = cleared[i], ["mission_id"] = sheet * 10 + i, ["text"] = "イベントポイントを" + (i + 1) * CELL_POINT + "集める",
					["current"] = Math.Min(SheetPoint(e, sheet), (i + 1) * CELL_POINT), ["max"] = (i + 1) * CELL_POINT,
				}).ToList(),
				["comp_reward_obj_kind"] = comp.Kind, ["comp_reward_obj_id"] = 0, ["comp_reward_obj_value"] = comp.Value,
				["play_group_id"] = e.PlayGroup, ["play_sheet_id"] = sheet, ["group_list"] = BingoGroups.Cast<object>().ToList(),
			};
		}

		// ApiData.EventBingoReward: every sheet's rewards, line 0 being the complete reward.
		object Cmd_event_bingo_reward(Call c)
		{
			EventState e = EventCall(c, "event_id");
			var sheets = new List<object>();
			foreach (int group in BingoGroups)
			{
				for (int order = 1; order <= SHEETS_PER_GROUP; order++)
				{
					int sheet = group + order;
					int point = SheetPoint(e, sheet);
					sheets.Add(new Dictionary<string, object>
					{
						["to_date"] = Date(EventEnd), ["group_id"] = group, ["sheet_id"] = sheet, ["sheet_order"] = order,
						["bingo_reward"] = Enumerable.Range(0, BingoLines.Length + 1).Select(line => (object)new Dictionary<string, object>
						{
							["bingo_line"] = line, ["obj_kind"] = LineReward(line).Kind, ["obj_id"] = 0, ["obj_value"] = LineReward(line).Value,
							["clear"] = line == 0 ? Cleared(point).All(x => x) : Lines(point) >= line,
						}).ToList(),
					});
				}
			}
			return new Dictionary<string, object> { ["play_group_id"] = e.PlayGroup, ["play_sheet_id"] = e.PlaySheet[e.PlayGroup], ["sheet_info"] = sheets };
		}

		/// <summary>Every user by event points (then by id), ranked from 1.</summary>
		List<(UserState User, int Point)> EventRanking()
		{
			return m_Users.Select(x => (x, EventOf(x).Point)).OrderByDescending(x => x.Point).ThenBy(x => x.x.UserId).ToList();
		}

		/// <summary>ApiData.RankingFriend of a ranked user.</summary>
		static Dictionary<string, object> RankJson(UserState x, int rank, int point)
		{
			UserCharacterState front = x.Characters.Find(ch => ch.MasterId == x.FrontCharaId);
			return new Dictionary<string, object>
			{
				["rank"] = rank, ["user_id"] = x.UserId, ["crypted_user_id"] = x.CryptedUserId, ["name"] = x.Name, ["score"] = point,
				["front_chara_id"] = x.FrontCharaId, ["front_chara_lv"] = front == null ? 0 : front.Level, ["front_evolution"] = front == null ? 0 : front.Evolution,
				["support_chara_id"] = x.SupportCharaId, ["support_chara_lv"] = 0, ["support_evolution"] = 0, ["is_heart"] = 0, ["is_following"] = 0, ["is_follower"] = 0,
			};
		}

		// ApiData.MyEventRanks: the user's place in each of the event's rankings (there is one).
		object Cmd_myrank_list_event(Call c)
		{
			EventCall(c, "game_id");
			var ranking = EventRanking();
			int index = ranking.FindIndex(x => x.User == c.User);
			return new List<object>
			{
				new Dictionary<string, object>
				{
					["count"] = ranking.Count, ["all"] = new List<object>(), ["my"] = RankJson(c.User, index + 1, ranking[index].Point), ["info"] = ScheduleJson(),
				},
			};
		}

		object Cmd_ranking_set_event(Call c)
		{
			EventCall(c, "game_id");
			if (c.Int("schedule_id") != SCHEDULE_ID) throw new CommandError(BAD_PARAMETER, "ランキングがありません");
			var page = EventRanking().Select((x, i) => (object)RankJson(x.User, i + 1, x.Point)).Skip(c.Int("offset")).Take(c.Int("limit")).ToList();
			return new Dictionary<string, object> { ["all"] = page };
		}

		// ApiData.AdventInfo: the event's strong enemy (the master's type 2 enemies), until the event ends.
		object Cmd_advent_info_list(Call c)
		{
			UserState u = c.User;
			if (!EventListed) return new List<object>();
			var enemies = Master("EnemyTable").Where(r => Int(r, "type") == ENEMY_STRONG).Select(r => (object)new Dictionary<string, object>
			{
				["advent_id"] = ADVENT_ID, ["description"] = r["name"] + "を倒せ", ["difficulty"] = 1, ["enemy_id"] = Int(r, "id"), ["gift_id"] = 0,
				["heart"] = 1, ["name"] = r["name"], ["target_1"] = "", ["target_2"] = "", ["target_3"] = "", ["difficulty_img"] = "", ["difficulty_img_ver"] = 0,
				["target_type"] = 0, ["target_value_1"] = 0, ["target_value_2"] = 0, ["target_value_3"] = 0,
				["chargeup_list"] = new List<object> { 1 }, ["timeloss_list"] = new List<object>(), ["chargeup_value"] = 20,
			}).ToList();
			return new List<object>
			{
				new Dictionary<string, object>
				{
					["id"] = ADVENT_ID, ["flag_mult_front"] = 0, ["end_date"] = Date(EventEnd), ["bg_ver"] = "1", ["title_img_ver"] = 1, ["list_ver"] = 1,
					["enemy_list"] = enemies,
				},
			};
		}

		// The battles the home screen's play button offers: the normal puzzle, and the event and its
		// strong enemy while the event runs.
		object Cmd_battle_info(Call c)
		{
			UserState u = c.User;
			DateTime now = DateTime.Now;
			var games = EventStart <= now && now < EventEnd ? new[] { GAME_DEFAULT, GAME_EVENT, GAME_ADVENT } : new[] { GAME_DEFAULT };
			return games.Select(g => (object)new Dictionary<string, object> { ["game_id"] = g, ["banner"] = "banner_battle_" + g + ".png" }).ToList();
		}
	}
}
