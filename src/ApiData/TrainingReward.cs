/*
 * Describes one training reward: a message, the object kind, id and count granted, and whether it
 * came from the master. obj_kind is 1 for a character and 2 for a consumable item.
 */
using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// トレーニングの報酬データ
	/// </summary>
	public class TrainingReward
	{
		/// <summary>メッセージ</summary>
		public string comment {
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

		/// <summary>親からかどうかのフラグ</summary>
		public bool from_master {
			get;
			set;
		}

		public void Dump(){
			Debug.Log (
				this.comment
				+ " : " + this.obj_kind
				+ " : " + this.obj_id
				+ " : " + this.obj_value
				+ " : " + this.from_master
			);
		}
	}
}
