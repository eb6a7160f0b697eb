/*
 * Represents one entry in the special-training request list, with the same fields as
 * TrainingRelationList: friend ids and name, level, high score, front character, evolution count,
 * and the relationship and offer flags.
 */
using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// スペシャルトレーニングの申請一覧
	/// </summary>
	public class TrainingRequestList
	{
		/// <summary>friend.friend_id</summary>
		public int friend_id {
			get;
			set;
		}

		/// <summary>friend.crypted_friend_id</summary>
		public string crypted_friend_id {
			// Text, like the encrypted user id elsewhere.
			get;
			set;
		}

		/// <summary>friend.name</summary>
		public string name {
			get;
			set;
		}

		/// <summary>friend.level</summary>
		public int level {
			get;
			set;
		}

		/// <summary>friend.high_score</summary>
		public int high_score {
			get;
			set;
		}

		/// <summary>friend.front_chara_id</summary>
		public int front_chara_id {
			get;
			set;
		}

		/// <summary>friend.front_chara_level</summary>
		public int front_chara_level {
			get;
			set;
		}

		/// <summary>フロントキャラの進化回数</summary>
		public int evolution {
			get;
			set;
		}

		/// <summary>ユーザーの親入門どちらでもない場合1</summary>
		public bool is_removable {
			get;
			set;
		}

		/// <summary>ユーザーが親になっている場合</summary>
		public bool is_master {
			get;
			set;
		}

		/// <summary>ユーザーが入門になっている場合</summary>
		public bool is_rookie {
			get;
			set;
		}

		/// <summary>ユーザーが親の申請を出している場合</summary>
		public bool is_master_offer {
			// Set when the user has sent a master request, as opposed to is_master, which marks a
			// master relationship already in place.
			get;
			set;
		}

		/// <summary>ユーザーが入門の申請を出している場合</summary>
		public bool is_rookie_offer {
			get;
			set;
		}

		//進化しているかどうかを返す
		public bool isEvole {
			get {
				// Evolved means evolution is at least 1; evolution 0 returns false.
				return 0 < this.evolution;
			}
		}

		/// <summary>
		/// Logs all thirteen stored fields in the same order as TrainingRelationList.Dump, so log
		/// lines from the two lists line up.
		/// </summary>
		public void Dump(){
			Debug.Log (
				this.friend_id
				+ " : " + this.crypted_friend_id
				+ " : " + this.name
				+ " : " + this.level
				+ " : " + this.high_score
				+ " : " + this.front_chara_id
				+ " : " + this.front_chara_level
				+ " : " + this.evolution
				+ " : " + this.is_removable
				+ " : " + this.is_master
				+ " : " + this.is_rookie
				+ " : " + this.is_master_offer
				+ " : " + this.is_rookie_offer
			);
		}
	}
}
