/*
 * Describes one treasure chest in a puzzle: its type code, hp value, the reward object triple, and
 * whether the chest has already spawned.
 */
using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// パズルの宝箱データ
	/// </summary>
	public class PuzzleChest
	{
		/// <summary>種類 1:コイン、2:スキルターボ、4:ダイヤ</summary>
		public int type {
			get;
			set;
		}
		
		/// <summary>エリア番号</summary>
		public int hp {
			get;
			set;
		}
		
		/// <summary>obj.obj_kind 1:キャラ、2:アイテム</summary>
		public int obj_kind {
			get;
			set;
		}
		
		/// <summary>obj.obj_id id</summary>
		public int obj_id {
			get;
			set;
		}
		
		/// <summary>obj.obj_value id</summary>
		public int obj_value {
			get;
			set;
		}
		
		/// <summary>宝箱が出現済みかどうか</summary>
		public bool spawned {
			get;
			set;
		}

		/// <summary>
		/// Logs obj_value before obj_id, the reverse of the declaration order, and leaves spawned
		/// out of the line.
		/// </summary>
		public void Dump(){
			Debug.Log (
				type
				+ " : " + hp
				+ " : " + obj_kind
				+ " : " + obj_value
				+ " : " + obj_id
			);
		}
	}
}
