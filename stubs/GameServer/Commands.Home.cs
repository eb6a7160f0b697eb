// Game server stand-in, home and settings: what the home screen's start chain asks
// for (news, login bonus, missions, presents, battles, events, messages, training) and the rename.
// Each reply entry has the shape its response class in src/ reads (UserNewsResponseParam,
// LoginBonusResponseParam, PresentListResponseParam, UserMessageResponseParam, ...).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Server
	{
		const int KIND_COIN = 100, KIND_HEART = 110, KIND_DIAMOND = 120;
		const int NEWS_FORCE = 1;

		/// <summary>The notices every user sees: (id, type, priority, title). Type 1 is shown by force once.</summary>
		static readonly (int Id, int Type, int Priority, string Title)[] Notices =
		{
			(1, 0, 1, "ゲームのあそびかた"),
			(2, NEWS_FORCE, 2, "重要なお知らせ"),
		};

		/// <summary>The daily login bonus, one entry a day in turn: (obj_kind, obj_value).</summary>
		static readonly (int Kind, int Value)[] LoginBonus =
		{
			(KIND_COIN, 100), (KIND_COIN, 200), (KIND_DIAMOND, 5), (KIND_COIN, 300), (KIND_COIN, 500), (KIND_DIAMOND, 10), (KIND_DIAMOND, 20),
		};

		/// <summary>Notices each user has read (forced ones count as read once delivered).</summary>
		readonly Dictionary<UserState, HashSet<int>> m_NewsRead = new Dictionary<UserState, HashSet<int>>();
		/// <summary>Login bonus days granted so far and the day of the last one.</summary>
		readonly Dictionary<UserState, (int Days, DateTime Last)> m_LoginBonus = new Dictionary<UserState, (int, DateTime)>();

		object Cmd_user_news(Call c)
		{
			UserState u = c.User;
			HashSet<int> read;
			if (!m_NewsRead.TryGetValue(u, out read)) m_NewsRead[u] = read = new HashSet<int>();
			string from = Date(u.InsertDate), to = Date(u.InsertDate.AddYears(1));
			var news = Notices.Select(n => (object)new Dictionary<string, object>
			{
				["id"] = n.Id, ["category_id"] = 1, ["type"] = n.Type, ["display"] = 1, ["from_date"] = from, ["to_date"] = to,
				["article_url"] = "", ["jump_url"] = "", ["title"] = n.Title, ["article"] = n.Title,
				["priority"] = n.Priority.ToString(), ["read"] = read.Contains(n.Id) ? 1 : 0,
			}).ToList();
			int unread = Notices.Count(n => !read.Contains(n.Id));
			foreach (var n in Notices.Where(n => n.Type == NEWS_FORCE)) read.Add(n.Id);
			return new Dictionary<string, object> { ["unread"] = unread, ["news"] = news };
		}

		// The first call of a day grants the day's bonus (coins or free diamonds) and answers it with
		// the next one; any later call that day answers false.
		object Cmd_login_bonus(Call c)
		{
			UserState u = c.User;
			(int Days, DateTime Last) state;
			m_LoginBonus.TryGetValue(u, out state);
			if (state.Days > 0 && state.Last == DateTime.Today) return false;

			var now = LoginBonus[state.Days % LoginBonus.Length];
			var next = LoginBonus[(state.Days + 1) % LoginBonus.Length];
			if (now.Kind == KIND_COIN) u.Coin += now.Value;
			else u.FreeDiamond += now.Value;
			m_LoginBonus[u] = (state.Days + 1, DateTime.Today);
			return new List<object>
			{
				new Dictionary<string, object>
				{
					["type"] = 1, ["title"] = "ログインボーナス", ["days"] = state.Days + 1,
					["now"] = BonusJson(now), ["next"] = BonusJson(next), ["from_date"] = "", ["to_date"] = "", ["comment"] = "",
				},
			};
		}

		static Dictionary<string, object> BonusJson((int Kind, int Value) bonus)
		{
			return new Dictionary<string, object> { ["obj_kind"] = bonus.Kind, ["obj_id"] = 1, ["obj_value"] = bonus.Value, ["is_present"] = false, ["is_new"] = false };
		}

		object Cmd_present_list(Call c)
		{
			UserState u = c.User;
			int limit = c.Params.ContainsKey("limit") ? c.Int("limit") : int.MaxValue;
			return u.Presents.Skip(c.Int("offset")).Take(limit).Select(p => (object)PresentJson(u, p, 0)).ToList();
		}

		/// <summary>ApiData.PresentData; status 0 is waiting in the box, 1 received.</summary>
		static Dictionary<string, object> PresentJson(UserState u, Present p, int status)
		{
			return new Dictionary<string, object>
			{
				["id"] = p.Id, ["kind"] = p.Kind, ["type"] = p.Type, ["from_user_id"] = p.FromUserId, ["user_id"] = u.UserId, ["status"] = status,
				["obj"] = new Dictionary<string, object> { ["obj_kind"] = p.ObjKind, ["obj_id"] = p.ObjId, ["obj_value"] = p.ObjValue, ["is_present"] = true, ["is_new"] = false },
				["title"] = p.Title, ["comment"] = p.Comment, ["from_date"] = Date(p.FromDate), ["to_date"] = Date(p.ToDate),
				["insert_date"] = Date(p.InsertDate), ["update_date"] = Date(p.InsertDate),
			};
		}

		// The home screen's messages: one for each heart in the present box that another user sent.
		object Cmd_user_message(Call c)
		{
			UserState u = c.User;
			return u.Presents.Where(p => p.FromUserId != 0 && p.ObjKind == KIND_HEART).Select(p =>
			{
				UserState from = m_Users.Find(x => x.UserId == p.FromUserId);
				return (object)new Dictionary<string, object> { ["id"] = p.Id, ["message"] = (from == null ? "" : from.Name) + "さんからハートが届きました" };
			}).ToList();
		}

		object Cmd_user_info_update(Call c)
		{
			UserState u = c.User;
			string name = c.Str("name");
			if (string.IsNullOrEmpty(name)) throw new CommandError(BAD_PARAMETER, "名前がありません");
			u.Name = name;
			u.UpdateDate = DateTime.Now;
			return new Dictionary<string, object>();
		}
	}
}
