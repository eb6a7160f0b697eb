/*
 * Holds the single score_bonus value from a puzzle score update, and Dump logs it alone.
 */
using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// パズルスコア更新のレスポンスデータ
	/// </summary>
	public class PuzzleUserData
	{
		/// <summary>スコアボーナス</summary>
		public int score_bonus {
			get;
			set;
		}

		public void Dump(){
			Debug.Log (
				this.score_bonus 
			);
		}

	}
}
