/*
 * Mirrors one user_chara row: the owned character's id and owner, its level and exp, skill level
 * and skill exp, the master id with its type, rarity and attribution, and its evolution count. The
 * summary shows a sample row whose keys match the property names one for one.
 */
using UnityEngine;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// USER_CHARA
	/// { "id":1, "user_id":1, "level":1, "exp":0, "skill_level":1, "skill_exp":0, "master_id":1, "master_type":1, "master_rare":1, "master_attribution":0, "evolution":0 },
	/// </summary>
	public class UserCharacter{
		
		/// <summary>user_chara.id</summary>
		public int id{
			get;
			set;
		}
		
		/// <summary>user_chara.user_id</summary>
		public int user_id{
			get;
			set;
		}
		
		/// <summary>user_chara.level</summary>
		public int level{
			get;
			set;
		}
		
		/// <summary>user_chara.exp</summary>
		public int exp{
			get;
			set;
		}
		
		/// <summary>user_chara.skill_level</summary>
		public int skill_level{
			get;
			set;
		}
		
		/// <summary>user_chara.skill_exp</summary>
		public int skill_exp{
			get;
			set;
		}

		/// <summary>user_chara.master_id</summary>
		public int master_id{
			get;
			set;
		}

		/// <summary>user_chara.master_type</summary>
		public int master_type{
			get;
			set;
		}

		/// <summary>user_chara.master_rare</summary>
		public int master_rare{
			get;
			set;
		}

		/// <summary>user_chara.master_attribution</summary>
		public int master_attribution{
			get;
			set;
		}

		/// <summary>user_chara.evolution</summary>
		public int evolution{
			// Number of evolutions; the sample row in the summary has 0.
			get;
			set;
		}
		
		/// <summary>
		/// Logs all eleven fields in declaration order, which matches the key order of the sample
		/// row in the summary.
		/// </summary>
		public void Dump(){
			Debug.Log(
				this.id
				+ " : " + this.user_id
				+ " : " + this.level
				+ " : " + this.exp
				+ " : " + this.skill_level
				+ " : " + this.skill_exp
				+ " : " + this.master_id
				+ " : " + this.master_type
				+ " : " + this.master_rare
				+ " : " + this.master_attribution
				+ " : " + this.evolution
			);
		}
	}
}
