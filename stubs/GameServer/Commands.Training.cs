// Game server stand-in, training: masters and rookies between two users. A user of level
// TRAINING_ROOKIE_LIMIT or more offers to be a friend's master (a rookie offer); a user below it asks
// a friend to be their master (a master offer). The friend accepts or refuses it, the sender may
// withdraw it, and either side may end a relation later. A master needs TRAINING_ROOKIE_LIMIT; a user
// has at most one master and TRAINING_MAX_ROOKIES rookies; two users have one offer or relation at
// most. When a rookie's level reaches a step of TrainingSteps above the level it had when the relation
// began, both sides get the step's reward (added to their coins or diamonds, listed once by
// training_reward). In every entry the flags tell the friend's part: is_master the friend is (or
// would be) the user's master, is_rookie the user's rookie. Replies have the shapes that
// TrainingRelationListResponseParam, TrainingRequestListResponseParam, TrainingAchivementResponseParam,
// TrainingRewardResponseParam and TrainingNoticeResponseParam read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Server
	{
		/// <summary>The level from which a user may have rookies (UserInfoJson's rookie_limit).</summary>
		const int TRAINING_ROOKIE_LIMIT = 20;
		const int TRAINING_MAX_ROOKIES = 5;
		/// <summary>training_request's type (the client's TRAINING_OFFER_ACTION).</summary>
		const int SEND_OFFER = 0, CANCEL_SENDED_OFFER = 1, CANCEL_RECEIVED_OFFER = 2, ACCEPT_OFFER = 3;
		/// <summary>training_request_list's type (the client's TRAINING_OFFER_LIST).</summary>
		const int OFFER_FRIENDS = 0, OFFER_SENT = 1, OFFER_RECEIVED = 2;

		/// <summary>The rookie's levels that reward both sides: (level, obj_kind, obj_value).</summary>
		static readonly (int Level, int Kind, int Value)[] TrainingSteps =
		{
			(5, KIND_COIN, 500), (10, KIND_DIAMOND, 5), (15, KIND_COIN, 1000), (20, KIND_DIAMOND, 10),
		};

		/// <summary>An offer (Sender set) or a relation (StartLevel: the rookie's level when it began).</summary>
		sealed class TrainingPair
		{
			public UserState Master, Rookie, Sender;
			public int StartLevel, RewardedLevel;
		}

		readonly List<TrainingPair> m_TrainingOffers = new List<TrainingPair>();
		readonly List<TrainingPair> m_Trainings = new List<TrainingPair>();
		/// <summary>Rewards given and not yet listed to their user (ApiData.TrainingReward).</summary>
		readonly Dictionary<UserState, List<object>> m_TrainingRewards = new Dictionary<UserState, List<object>>();

		object Cmd_training_relation_list(Call c)
		{
			UserState u = c.User;
			return m_Trainings.Where(t => t.Master == u || t.Rookie == u)
				.Select(t => (object)TrainingJson(t.Master == u ? t.Rookie : t.Master, t.Rookie == u, t.Master == u, false)).ToList();
		}

		/// <summary>Type 0: the friends (following or followed) with no offer or relation with the user;
		/// 1: the offers the user sent; 2: the offers the user received.</summary>
		object Cmd_training_request_list(Call c)
		{
			UserState u = c.User;
			switch (c.Int("type"))
			{
				case OFFER_FRIENDS:
					return m_Users.Where(x => x != u && (u.Following.Contains(x.UserId) || x.Following.Contains(u.UserId))
						&& TrainingBetween(m_Trainings, u, x) == null && TrainingBetween(m_TrainingOffers, u, x) == null)
						.Select(x => (object)TrainingJson(x, false, false, false)).ToList();
				case OFFER_SENT:
					return m_TrainingOffers.Where(o => o.Sender == u)
						.Select(o => (object)TrainingJson(o.Master == u ? o.Rookie : o.Master, o.Master != u, o.Master == u, true)).ToList();
				case OFFER_RECEIVED:
					return m_TrainingOffers.Where(o => o.Sender != u && (o.Master == u || o.Rookie == u))
						.Select(o => (object)TrainingJson(o.Sender, o.Master != u, o.Master == u, true)).ToList();
				default:
					throw new CommandError(BAD_PARAMETER, "一覧の種類が正しくありません");
			}
		}

		object Cmd_training_request(Call c)
		{
			UserState u = c.User;
			UserState friend = OtherUser(u, c.Int("friend_id"));
			TrainingPair offer = TrainingBetween(m_TrainingOffers, u, friend);
			switch (c.Int("type"))
			{
				case SEND_OFFER:
					if (offer != null || TrainingBetween(m_Trainings, u, friend) != null) throw new CommandError(BAD_PARAMETER, "オファーか師弟関係がすでにあります");
					offer = u.Level >= TRAINING_ROOKIE_LIMIT ? new TrainingPair { Master = u, Rookie = friend } : new TrainingPair { Master = friend, Rookie = u };
					offer.Sender = u;
					CheckTrainingRoom(offer);
					m_TrainingOffers.Add(offer);
					break;
				case CANCEL_SENDED_OFFER:
					if (offer == null || offer.Sender != u) throw new CommandError(BAD_PARAMETER, "送ったオファーがありません");
					m_TrainingOffers.Remove(offer);
					break;
				case CANCEL_RECEIVED_OFFER:
				case ACCEPT_OFFER:
					if (offer == null || offer.Sender != friend) throw new CommandError(BAD_PARAMETER, "届いたオファーがありません");
					if (c.Int("type") == ACCEPT_OFFER)
					{
						CheckTrainingRoom(offer);
						offer.StartLevel = offer.RewardedLevel = offer.Rookie.Level;
						m_Trainings.Add(offer);
					}
					m_TrainingOffers.Remove(offer);
					break;
				default:
					throw new CommandError(BAD_PARAMETER, "オファーの種類が正しくありません");
			}
			return new Dictionary<string, object>();
		}

		/// <summary>Ends the relation with a friend; the rewards its rookie has reached are given first.</summary>
		object Cmd_training_cancel(Call c)
		{
			UserState u = c.User;
			TrainingPair t = TrainingBetween(m_Trainings, u, OtherUser(u, c.Int("friend_id")));
			if (t == null) throw new CommandError(BAD_PARAMETER, "師弟関係がありません");
			SettleTraining();
			m_Trainings.Remove(t);
			return new Dictionary<string, object>();
		}

		/// <summary>The steps of the relation with a friend: reached by its rookie, or below where it began.</summary>
		object Cmd_training_achivement(Call c)
		{
			UserState u = c.User;
			TrainingPair t = TrainingBetween(m_Trainings, u, OtherUser(u, c.Int("friend_id")));
			if (t == null) throw new CommandError(BAD_PARAMETER, "師弟関係がありません");
			return TrainingSteps.Select(s => (object)new Dictionary<string, object>
			{
				["title"] = "弟子がLv" + s.Level + "になる", ["obj_kind"] = s.Kind, ["obj_id"] = 1, ["obj_value"] = s.Value,
				["is_achivement"] = t.Rookie.Level >= s.Level, ["is_disable"] = s.Level <= t.StartLevel,
			}).ToList();
		}

		/// <summary>The rewards given to the user since the last call (each listed once).</summary>
		object Cmd_training_reward(Call c)
		{
			UserState u = c.User;
			SettleTraining();
			List<object> rewards;
			if (!m_TrainingRewards.TryGetValue(u, out rewards)) return new List<object>();
			m_TrainingRewards.Remove(u);
			return rewards;
		}

		/// <summary>Whether an offer is waiting for the user's answer.</summary>
		object Cmd_training_notice(Call c)
		{
			UserState u = c.User;
			return m_TrainingOffers.Any(o => o.Sender != u && (o.Master == u || o.Rookie == u));
		}

		/// <summary>Refuses a pair whose master is below the limit or has all their rookies, or whose rookie has a master.</summary>
		void CheckTrainingRoom(TrainingPair p)
		{
			if (p.Master.Level < TRAINING_ROOKIE_LIMIT) throw new CommandError(BAD_PARAMETER, "師匠になれるのはLv" + TRAINING_ROOKIE_LIMIT + "からです");
			if (m_Trainings.Count(t => t.Master == p.Master) >= TRAINING_MAX_ROOKIES) throw new CommandError(BAD_PARAMETER, "弟子がいっぱいです");
			if (m_Trainings.Any(t => t.Rookie == p.Rookie)) throw new CommandError(BAD_PARAMETER, "師匠はもういます");
		}

		static TrainingPair TrainingBetween(List<TrainingPair> pairs, UserState a, UserState b)
		{
			return pairs.Find(p => p.Master == a && p.Rookie == b || p.Master == b && p.Rookie == a);
		}

		/// <summary>Gives both sides of each relation the reward of every step its rookie has newly reached.</summary>
		void SettleTraining()
		{
			foreach (TrainingPair t in m_Trainings)
			{
				foreach (var s in TrainingSteps.Where(s => s.Level > t.RewardedLevel && s.Level <= t.Rookie.Level).ToList())
				{
					GiveTrainingReward(t.Master, s.Kind, s.Value, false, "弟子の" + t.Rookie.Name + "さんがLv" + s.Level + "になりました");
					GiveTrainingReward(t.Rookie, s.Kind, s.Value, true, "師匠の" + t.Master.Name + "さんからLv" + s.Level + "のお祝いです");
					t.RewardedLevel = s.Level;
				}
			}
		}

		void GiveTrainingReward(UserState u, int kind, int value, bool fromMaster, string comment)
		{
			if (kind == KIND_COIN) u.Coin += value;
			else u.FreeDiamond += value;
			if (!m_TrainingRewards.ContainsKey(u)) m_TrainingRewards[u] = new List<object>();
			m_TrainingRewards[u].Add(new Dictionary<string, object>
			{
				["comment"] = comment, ["obj_kind"] = kind, ["obj_id"] = 1, ["obj_value"] = value, ["from_master"] = fromMaster,
			});
		}

		/// <summary>ApiData.TrainingRelationList of a friend.</summary>
		static Dictionary<string, object> TrainingJson(UserState x, bool isMaster, bool isRookie, bool isOffer)
		{
			UserCharacterState front = x.Characters.Find(ch => ch.MasterId == x.FrontCharaId);
			return new Dictionary<string, object>
			{
				["friend_id"] = x.UserId, ["crypted_friend_id"] = x.CryptedUserId, ["name"] = x.Name, ["level"] = x.Level, ["high_score"] = x.HighScore, ["front_chara_id"] = x.FrontCharaId,
				["front_chara_level"] = front == null ? 0 : front.Level, ["evolution"] = front == null ? 0 : front.Evolution, ["is_removable"] = true,
				["is_master"] = isMaster, ["is_rookie"] = isRookie, ["is_master_offer"] = isOffer && isMaster, ["is_rookie_offer"] = isOffer && isRookie,
			};
		}
	}
}
