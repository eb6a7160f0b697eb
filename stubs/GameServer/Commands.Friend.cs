// Game server stand-in, rankings, friends and hearts: following and releasing
// another user, the lists of those one follows and those following one, the search by id or name,
// hearts sent to followed users (a heart arrives in the other user's present box), and the friend
// and high-score rankings. A heart goes to each followed user once a day; a heart to a user one does
// not follow, or a second one the same day, is refused, as is following oneself, a user already
// followed, an unknown user or one past max_friend, and releasing a user not followed. Replies have
// the shapes that FriendListResponseParam, FollowersListResponseParam, FriendSearch2ResponseParam,
// RankingFriendResponseParam and RankingHighscoreResponseParam read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Server
	{
		/// <summary>Present kinds (the client's CategoryIcon): 2 is from another user.</summary>
		const int PRESENT_FROM_USER = 2;

		/// <summary>The day each user last sent a heart to each other user: (from, to) -> day.</summary>
		readonly Dictionary<(long From, long To), DateTime> m_HeartSent = new Dictionary<(long, long), DateTime>();

		object Cmd_friend_following(Call c)
		{
			UserState u = c.User;
			UserState other = OtherUser(u, c.Int("follow_id"));
			if (u.Following.Contains(other.UserId)) throw new CommandError(BAD_PARAMETER, "フォロー済みです");
			if (u.Following.Count >= u.MaxFriend) throw new CommandError(BAD_PARAMETER, "フレンドがいっぱいです");
			u.Following.Add(other.UserId);
			return new Dictionary<string, object>();
		}

		object Cmd_friend_release(Call c)
		{
			UserState u = c.User;
			if (!u.Following.Remove(c.Int("follow_id"))) throw new CommandError(BAD_PARAMETER, "フォローしていません");
			return new Dictionary<string, object>();
		}

		/// <summary>The users one follows and the users following one, by offset and limit.</summary>
		object Cmd_friend_list(Call c)
		{
			UserState u = c.User;
			var users = m_Users.Where(x => u.Following.Contains(x.UserId) || x.Following.Contains(u.UserId));
			return new Dictionary<string, object> { ["friends"] = Page(u, users, c) };
		}

		object Cmd_followers_list(Call c)
		{
			UserState u = c.User;
			var users = m_Users.Where(x => x.Following.Contains(u.UserId)).ToList();
			return new Dictionary<string, object> { ["count"] = users.Count, ["friends"] = Page(u, users, c) };
		}

		/// <summary>The users whose id (crypted_user_id) is the text given as name, or whose name holds it.</summary>
		object Cmd_friend_search2(Call c)
		{
			UserState u = c.User;
			string text = c.Str("name");
			if (string.IsNullOrEmpty(text)) throw new CommandError(BAD_PARAMETER, "検索する文字がありません");
			var users = m_Users.Where(x => string.Equals(x.CryptedUserId, text, StringComparison.OrdinalIgnoreCase) || x.Name.Contains(text)).ToList();
			return new Dictionary<string, object> { ["count"] = users.Count, ["friends"] = Page(u, users, c) };
		}

		object Cmd_present_heart(Call c)
		{
			UserState u = c.User;
			UserState other = OtherUser(u, c.Int("target_user_id"));
			if (!u.Following.Contains(other.UserId)) throw new CommandError(BAD_PARAMETER, "フォローしていません");
			if (HeartSentToday(u, other)) throw new CommandError(BAD_PARAMETER, "今日はもうハートを送りました");
			SendHeart(u, other);
			return new Dictionary<string, object>();
		}

		/// <summary>A heart to every followed user who has none from this user today.</summary>
		object Cmd_present_heart_all(Call c)
		{
			UserState u = c.User;
			foreach (UserState other in m_Users.Where(x => u.Following.Contains(x.UserId) && !HeartSentToday(u, x)).ToList()) SendHeart(u, other);
			return new Dictionary<string, object>();
		}

		/// <summary>ApiData.RankingFriend: the user and the users they follow, by high score.</summary>
		object Cmd_ranking_friend(Call c)
		{
			UserState u = c.User;
			var users = new[] { u }.Concat(m_Users.Where(x => u.Following.Contains(x.UserId))).OrderByDescending(x => x.HighScore).ToList();
			return users.Select((x, i) => (object)RankingJson(u, x, i + 1)).ToList();
		}

		/// <summary>All users by high score, by offset and limit, and the user's own entry.</summary>
		object Cmd_ranking_highscore(Call c)
		{
			UserState u = c.User;
			var users = m_Users.OrderByDescending(x => x.HighScore).ThenBy(x => x.UserId).ToList();
			int offset = c.Int("offset"), limit = c.Params.ContainsKey("limit") ? c.Int("limit") : int.MaxValue;
			return new Dictionary<string, object>
			{
				["all"] = users.Select((x, i) => (object)RankingJson(u, x, i + 1)).Skip(offset).Take(limit).ToList(),
				["my"] = RankingJson(u, u, users.IndexOf(u) + 1),
			};
		}

		/// <summary>Another existing user by user id; oneself or an unknown id is refused.</summary>
		UserState OtherUser(UserState u, long id)
		{
			UserState other = m_Users.Find(x => x.UserId == id);
			if (other == null || other == u) throw new CommandError(BAD_PARAMETER, "ユーザーが見つかりません: " + id);
			return other;
		}

		bool HeartSentToday(UserState from, UserState to)
		{
			DateTime day;
			return m_HeartSent.TryGetValue((from.UserId, to.UserId), out day) && day == DateTime.Today;
		}

		/// <summary>One heart into the other user's present box, from this user.</summary>
		void SendHeart(UserState from, UserState to)
		{
			DateTime now = DateTime.Now;
			int id = m_Users.SelectMany(x => x.Presents.Concat(x.ReceivedPresents)).Select(p => p.Id).DefaultIfEmpty(0).Max() + 1;
			to.Presents.Add(new Present
			{
				Id = id, Kind = PRESENT_FROM_USER, FromUserId = from.UserId, ObjKind = KIND_HEART, ObjValue = 1,
				Title = "ハートプレゼント", Comment = from.Name + "さんからハートが届きました", FromDate = now, ToDate = now.AddDays(30), InsertDate = now,
			});
			m_HeartSent[(from.UserId, to.UserId)] = DateTime.Today;
		}

		/// <summary>ApiData.FriendSearchResult of each user as u sees them, by the call's offset and limit
		/// (sent as numbers or as strings). is_heart is true while u can still send them a heart today.</summary>
		List<object> Page(UserState u, IEnumerable<UserState> users, Call c)
		{
			int offset = c.Int("offset"), limit = c.Params.ContainsKey("limit") ? c.Int("limit") : int.MaxValue;
			return users.Skip(offset).Take(limit).Select(x =>
			{
				UserCharacterState front = x.Characters.Find(ch => ch.MasterId == x.FrontCharaId);
				bool following = u.Following.Contains(x.UserId);
				return (object)new Dictionary<string, object>
				{
					["user_id"] = x.UserId, ["crypted_user_id"] = x.CryptedUserId, ["name"] = x.Name, ["level"] = x.Level,
					["high_score"] = x.HighScore, ["front_chara_id"] = x.FrontCharaId, ["front_chara_level"] = front == null ? 0 : front.Level,
					["evolution"] = front == null ? 0 : front.Evolution, ["support_chara_id"] = x.SupportCharaId, ["login_date"] = Date(x.LoginDate),
					["follower"] = x.Following.Contains(u.UserId), ["following"] = following, ["is_heart"] = following && !HeartSentToday(u, x),
				};
			}).ToList();
		}

		/// <summary>ApiData.RankingFriend of user x at a rank, as u sees them (is_heart 1: u sent them a heart today).</summary>
		Dictionary<string, object> RankingJson(UserState u, UserState x, int rank)
		{
			UserCharacterState front = x.Characters.Find(ch => ch.MasterId == x.FrontCharaId);
			UserCharacterState support = x.Characters.Find(ch => ch.MasterId == x.SupportCharaId);
			return new Dictionary<string, object>
			{
				["rank"] = rank, ["user_id"] = x.UserId, ["crypted_user_id"] = x.CryptedUserId, ["name"] = x.Name, ["score"] = x.HighScore,
				["front_chara_id"] = x.FrontCharaId, ["front_chara_lv"] = front == null ? 0 : front.Level, ["front_evolution"] = front == null ? 0 : front.Evolution,
				["support_chara_id"] = x.SupportCharaId, ["support_chara_lv"] = support == null ? 0 : support.Level, ["support_evolution"] = support == null ? 0 : support.Evolution,
				["is_heart"] = HeartSentToday(u, x) ? 1 : 0, ["is_following"] = u.Following.Contains(x.UserId) ? 1 : 0, ["is_follower"] = x.Following.Contains(u.UserId) ? 1 : 0,
			};
		}
	}
}
