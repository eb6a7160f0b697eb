using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary> 各プレゼントキャラオブジェクト </summary>
	public class Chara
	{
		/// <summary> キャラクタ ID </summary>
		public int chara_id {
			// Character data returned when a present grants a character.
			get;
			set;
		}
		
		/// <summary> スキルの Lv </summary>
		public int skill_lv {
			get;
			set;
		}
		
		/// <summary> スキルの現在までの経験値 </summary>
		public int skill_exp {
			get;
			set;
		}
		
		/// <summary> スキルが上がるの経験値 </summary>
		public int skill_lvup {
			get;
			set;
		}
		
		/// <summary> スキルが上がる最大値の経験値 </summary>
		public int skill_lvmax {
			get;
			set;
		}
		
		/// <summary> ハートの数値 </summary>
		public int heart {
			get;
			set;
		}
		
		/// <summary> 取得済みなら 1, 取得前なら 0 </summary>
		public int exist {
			// 1 if the character was already owned, 0 if not; kept as an int, not a bool.
			get;
			set;
		}
		
		public void Dump(){
			Debug.Log (
				this.chara_id
				+ " : " + this.skill_lv
				+ " : " + this.skill_exp
				+ " : " + this.skill_lvup
				+ " : " + this.skill_lvmax
				+ " : " + this.heart
				+ " : " + this.exist
			);
		}
	}
}
namespace ApiData
{
	/// <summary> プレゼントを受け取るのレスポンスデーター </summary>
	public class PresentReceive
	{
		/// <summary> present.kind </summary>
		public int kind {
			// Response to receiving a present; result tells success or failure.
			get;
			set;
		}
		
		/// <summary> present.id </summary>
		public int id {
			get;
			set;
		}
		
		/// <summary> 0:失敗 1:成功</summary>
		public bool result {
			// The server sends 0 or 1; here it is mapped to false or true.
			get;
			set;
		}

		/// -----------プレゼントでもらったキャラのみ ↓ ----------- ///
		
		/// <summary> プレゼントでもらったキャラのデータ </summary>
		public Chara chara {
			// Filled only for character presents, otherwise null.
			get;
			set;
		}

		/// <summary>
		/// chara is logged through ToString; call chara.Dump for its fields.
		/// </summary>
		public void Dump(){
			Debug.Log (
				kind
				+ " : " + id
				+ " : " + result
				+ " : " + chara
			);
		}
	}
}
