/*
 * Carries the list of cleared bingo entries; Dump passes the List object itself to Debug.Log, so
 * the log shows its type name, not the items.
 */
using System.Collections.Generic;
using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// パズルベンゴのクリアデータ
	/// </summary>
	public class PuzzleBingoClearInfo
	{
		/// <summary>クリアしたビンゴ</summary>
		public List<int> clear_bingo {
			get;
			set;
		}
		
		public void Dump(){
			Debug.Log(
				this.clear_bingo
			);
		}


	}
}
