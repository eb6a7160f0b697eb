/*
 * Holds one advent gacha prize from a puzzle response as an object kind, id and value triple, and
 * Dump logs the three values joined by " : ".
 */
using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// パズルのアドベントガチャデータ
	/// </summary>
	public class PuzzleAdventGift
	{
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
		
		public void Dump(){
			Debug.Log (
				obj_kind 
				+ " : " + obj_id
				+ " : " + obj_value
			);
		}
	}
}
