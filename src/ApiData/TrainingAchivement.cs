/*
 * Describes one special-training achievement: its title, the reward kind, id and count, whether
 * the current training has achieved it, and whether it is disabled because the difficulty is
 * lower.
 */
using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// スペシャルトレーニングの実績データ
	/// </summary>
	public class TrainingAchivement
	{
		/// <summary>タイトル</summary>
		public string title {
			get;
			set;
		}

		/// <summary>obj_kind 獲得アイテムの種類。1:キャラ、2：消費アイテム</summary>
		public int obj_kind {
			get;
			set;
		}

		/// <summary>obj_id 獲得アイテム ID</summary>
		public int obj_id {
			get;
			set;
		}

		/// <summary>obj_value 獲得アイテム数</summary>
		public int obj_value {
			get;
			set;
		}

		/// <summary>現在のトレーニングで達成しているかどうかのフラグ</summary>
		public bool is_achivement {
			get;
			set;
		}
		
		/// <summary>ユーザーのトレーニングより難易度が下がる場合に1</summary>
		public bool is_disable {
			get;
			set;
		}

		/// <summary>
		/// Logs title, the reward triple and is_achivement; is_disable is not part of the line.
		/// </summary>
		public void Dump(){
			Debug.Log (
				this.title
				+ " : " + this.obj_kind
				+ " : " + this.obj_id
				+ " : " + this.obj_value
				+ " : " + this.is_achivement
			);
		}
	}
}
