using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// XP アイテム適用のレスポンスデーター
	/// </summary>
	public class ResultUseExpItem
	{
		/// <summary> キャラクタ ID </summary>
		public int chara_id {
			// Character and skill progress after an XP item is used.
			get;
			set;
		}
		
		/// <summary> 現在のレベル </summary>
		public int lv {
			get;
			set;
		}
		
		/// <summary> 現在の経験値 </summary>
		public int exp {
			get;
			set;
		}
		
		/// <summary> 更新前の経験値 </summary>
		public int pre_exp {
			// pre_exp and exp together give the gain from the item, e.g. 120 to 200 means 80
			// gained.
			get;
			set;
		}
		
		/// <summary> 次のレベルに上がる経験値 </summary>
		public int lvup {
			// lvup and lvmax give the exp thresholds for the next level.
			get;
			set;
		}
		
		/// <summary> 次のレベルに上がる最大値の経験値 </summary>
		public int lvmax {
			get;
			set;
		}
		
		/// <summary> 進化回数 </summary>
		public int evolution {
			get;
			set;
		}

		///スキルレベル
		public int skill_lv {
			get;
			set;
		}
		
		/// <summary> スキルの現在までの経験値 </summary>
		public int skill_exp {
			get;
			set;
		}
		
		/// <summary> 更新前の スキルの現在までの経験値 </summary>
		public int skill_pre_exp {
			// Skill exp before the item; compare with skill_exp to get the skill gain.
			get;
			set;
		}

		/// <summary> スキルが上がる経験値 </summary>
		public int skill_lvup {
			get;
			set;
		}
		
		/// <summary> スキルが上がる最大値の経験値 </summary>
		public int skill_lvmax {
			get;
			set;
		}
		
		public void Dump(){
			Debug.Log(
				this.chara_id 
				+ " : " + this.lv
				+ " : " + this.exp
				+ " : " + this.pre_exp
				+ " : " + this.lvup
				+ " : " + this.lvmax
				+ " : " + this.evolution
				+ " : " + this.skill_lv
				+ " : " + this.skill_exp
				+ " : " + this.skill_pre_exp
				+ " : " + this.skill_lvup
				+ " : " + this.skill_lvmax
			);
		}
	}
}
