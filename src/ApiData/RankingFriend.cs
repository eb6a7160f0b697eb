using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// <para>友達ランキング情報</para>
	/// </summary>
	public class RankingFriend{
		
		/// <summary>
		/// <para>ランキング</para>
		/// </summary>
		public int rank{
			// Ranking entry for a friend, or for the player in MyEventRanks.my.
			get;
			set;
		}

		/// <summary>
		/// <para>ユーザID</para>
		/// </summary>
		public int user_id{
			get;
			set;
		}

		/// <summary>
		/// <para>暗号化されたユーザID</para>
		/// </summary>
		public string crypted_user_id{
			// Encrypted form of user_id, sent next to the plain value.
			get;
			set;
		}
		
		/// <summary>
		/// <para>ユーザ名</para>
		/// </summary>
		public string name{
			get;
			set;
		}

		/// <summary>
		/// <para>最高スコア</para>
		/// </summary>
		public int score{
			get;
			set;
		}

		/// <summary>
		/// <para>フロントキャラクタID</para>
		/// </summary>
		public int front_chara_id{
			get;
			set;
		}
		
		/// <summary>
		/// <para>フロントキャラクタLv</para>
		/// </summary>
		public int front_chara_lv{
			get;
			set;
		}

		/// <summary>
		/// <para>進化回数</para>
		/// </summary>
		public int front_evolution{
			get;
			set;
		}

		/// <summary>
		/// <para> 1:トップサポート</para>
		/// </summary>
		public int support_chara_id{
			// The support fields describe the top support character.
			get;
			set;
		}
		
		/// <summary>
		/// <para> 1:トップサポートの LV</para>
		/// </summary>
		public int support_chara_lv{
			get;
			set;
		}

		/// <summary>
		/// <para> 1:トップサポートの 進化回数</para>
		/// </summary>
		public int support_evolution{
			get;
			set;
		}
		
		/// <summary>
		/// <para>ハートを送っていたら 1</para>
		/// </summary>
		public int is_heart{
			// The flags below are 0 or 1 ints, not bools.
			get;
			set;
		}

		/// <summary>
		/// <para>自分がフォローしていたら 1</para>
		/// </summary>
		public int is_following{
			get;
			set;
		}
		
		/// <summary>
		/// <para>自分がフォロワーだったら 1</para>
		/// </summary>
		public int is_follower{
			get;
			set;
		}
		
		public void Dump(){
			Debug.Log (
				rank
				+ " : " + user_id
				+ " : " + crypted_user_id
				+ " : " + name
				+ " : " + score
				+ " : " + front_chara_id
				+ " : " + front_chara_lv
				+ " : " + front_evolution
				+ " : " + support_chara_id
				+ " : " + support_chara_lv
				+ " : " + support_evolution
				+ " : " + is_heart
                + " : " + is_following
				+ " : " + is_follower
			);
		}
	}
}
