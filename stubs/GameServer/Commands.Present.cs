// Game server stand-in, present box and missions: receiving one present or all of
// them, the received history, and the missions with their rewards (present_list is in
// Commands.Home.cs). A received present adds what it holds to the user (coins, hearts to the stored
// hearts, free diamonds, items, or a character: a new one joins, a duplicate gains one skill
// experience or, at the top skill level, turns into hearts) and moves to the received list. A present
// the user cannot hold (hearts past the client's limit of 104 in all, a new character past
// max_character) or that is not waiting in the box is answered with result false and stays where it
// is. The missions are the stand-in's own (below): the first mission_info or mission_reward after the
// user reaches a mission's goal clears it, puts its reward in the present box (kind 3, reward) and has
// the next mission_reward report it, once. Replies have the shapes that PresentReceiveResponseParam,
// PresentReceiveAllResponseParam, PresentReceivedListResponseParam, MissionInfoResponseParam and
// MissionRewardResponseParam read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Server
	{
		const int PRESENT_KIND_CHARACTER = 130, PRESENT_KIND_ITEM = 150;
		const int PRESENT_HEART_LIMIT = 104;
		/// <summary>Present kinds (the client's CategoryIcon): 3 is a reward.</summary>
		const int PRESENT_REWARD = 3;
		/// <summary>MissionInfo.state: 0 open, 2 cleared (its reward sent to the present box).</summary>
		const int MISSION_OPEN = 0, MISSION_CLEAR = 2;

		sealed class MissionDef
		{
			public int Id;
			public string Text;
			public Func<UserState, bool> Done;
			public int ObjKind, ObjValue;
		}

		static readonly MissionDef[] Missions =
		{
			new MissionDef { Id = 1, Text = "プレイヤーレベルを2にしよう", Done = u => u.Level >= 2, ObjKind = KIND_COIN, ObjValue = 500 },
			new MissionDef { Id = 2, Text = "キャラクターを5体あつめよう", Done = u => u.Characters.Count >= 5, ObjKind = KIND_DIAMOND, ObjValue = 10 },
			new MissionDef { Id = 3, Text = "ハイスコア10000点を出そう", Done = u => u.HighScore >= 10000, ObjKind = KIND_HEART, ObjValue = 3 },
		};

		/// <summary>The missions each user has cleared.</summary>
		readonly Dictionary<UserState, HashSet<int>> m_MissionsCleared = new Dictionary<UserState, HashSet<int>>();
		/// <summary>Cleared missions not yet reported by mission_reward (ApiData.MissionReward).</summary>
		readonly Dictionary<UserState, List<object>> m_MissionRewardsDue = new Dictionary<UserState, List<object>>();

		object Cmd_present_receive(Call c)
		{
			UserState u = c.User;
			int id = c.Int("id");
			Present p = u.Presents.Find(x => x.Id == id);
			if (p == null) return new List<object> { new Dictionary<string, object> { ["kind"] = c.Int("kind"), ["id"] = id, ["result"] = false } };
			return new List<object> { ReceivePresent(u, p) };
		}

		object Cmd_present_receive_all(Call c)
		{
			UserState u = c.User;
			return u.Presents.ToList().Select(p => (object)ReceivePresent(u, p)).ToList();
		}

		/// <summary>The received presents, the latest first, by offset and limit.</summary>
		object Cmd_present_received_list(Call c)
		{
			UserState u = c.User;
			int limit = c.Params.ContainsKey("limit") ? c.Int("limit") : int.MaxValue;
			return u.ReceivedPresents.Skip(c.Int("offset")).Take(limit).Select(p => (object)PresentJson(u, p, 1)).ToList();
		}

		/// <summary>ApiData.PresentReceive: gives the present to the user, or answers result false.</summary>
		Dictionary<string, object> ReceivePresent(UserState u, Present p)
		{
			var reply = new Dictionary<string, object> { ["kind"] = p.Kind, ["id"] = p.Id, ["result"] = false };
			switch (p.ObjKind)
			{
				case KIND_COIN: u.Coin += p.ObjValue; break;
				case KIND_DIAMOND: u.FreeDiamond += p.ObjValue; break;
				case KIND_HEART:
					if (u.Heart + u.ExtHeart + p.ObjValue > PRESENT_HEART_LIMIT) return reply;
					u.ExtHeart += p.ObjValue;
					break;
				case PRESENT_KIND_ITEM:
					int held;
					u.Items.TryGetValue(p.ObjId, out held);
					u.Items[p.ObjId] = held + p.ObjValue;
					break;
				case PRESENT_KIND_CHARACTER:
					UserCharacterState ch = u.Characters.Find(x => x.MasterId == p.ObjId);
					if (ch == null && u.Characters.Count >= u.MaxCharacter) return reply;
					// ApiData.Chara: a new character joins; a duplicate is handled as a gacha draw handles it.
					reply["chara"] = GiveCharacter(u, p.ObjId, Master("CharacterTable").Find(r => Int(r, "id") == p.ObjId));
					break;
			}
			u.Presents.Remove(p);
			u.ReceivedPresents.Insert(0, p);
			u.UpdateDate = DateTime.Now;
			reply["result"] = true;
			return reply;
		}

		/// <summary>A new present id, above every present of every user.</summary>
		int NewPresentId()
		{
			return m_Users.SelectMany(x => x.Presents.Concat(x.ReceivedPresents)).Select(p => p.Id).DefaultIfEmpty(0).Max() + 1;
		}

		// done 1 lists the cleared missions, otherwise the open ones (ApiData.MissionInfo).
		object Cmd_mission_info(Call c)
		{
			UserState u = c.User;
			HashSet<int> cleared = ClearMissions(u);
			bool done = c.Int("done") == 1;
			return Missions.Where(m => cleared.Contains(m.Id) == done).Select(m => (object)new Dictionary<string, object>
			{
				["id"] = m.Id, ["category"] = 1, ["text"] = m.Text, ["state"] = done ? MISSION_CLEAR : MISSION_OPEN, ["key1"] = 0, ["check_2"] = 0,
				["check_3"] = 0, ["obj_kind"] = m.ObjKind, ["obj_id"] = 0, ["obj_value"] = m.ObjValue, ["clear_id"] = 0,
			}).ToList();
		}

		object Cmd_mission_reward(Call c)
		{
			UserState u = c.User;
			ClearMissions(u);
			List<object> due = m_MissionRewardsDue[u];
			m_MissionRewardsDue[u] = new List<object>();
			return due;
		}

		/// <summary>Clears the open missions whose goal the user has reached; returns the cleared ids.</summary>
		HashSet<int> ClearMissions(UserState u)
		{
			HashSet<int> cleared;
			if (!m_MissionsCleared.TryGetValue(u, out cleared))
			{
				m_MissionsCleared[u] = cleared = new HashSet<int>();
				m_MissionRewardsDue[u] = new List<object>();
			}
			foreach (MissionDef m in Missions.Where(m => !cleared.Contains(m.Id) && m.Done(u)))
			{
				cleared.Add(m.Id);
				DateTime now = DateTime.Now;
				var p = new Present
				{
					Id = NewPresentId(), Kind = PRESENT_REWARD, ObjKind = m.ObjKind, ObjValue = m.ObjValue,
					Title = "ミッション達成報酬", Comment = m.Text, FromDate = now, ToDate = now.AddDays(30), InsertDate = now,
				};
				u.Presents.Add(p);
				m_MissionRewardsDue[u].Add(new Dictionary<string, object>
				{
					["mission"] = new Dictionary<string, object>
					{
						["id"] = m.Id, ["category"] = 1, ["text"] = m.Text, ["control_id"] = 0, ["check_1"] = 0, ["check_2"] = 0, ["check_3"] = 0,
						["obj_kind"] = m.ObjKind, ["obj_id"] = 0, ["obj_value"] = m.ObjValue, ["clear_id"] = 0,
					},
					["present"] = PresentJson(u, p, 0),
				});
			}
			return cleared;
		}
	}
}
