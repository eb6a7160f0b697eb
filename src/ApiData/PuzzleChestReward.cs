/*
 * Holds the coin, diamond, heart and point amounts granted by a puzzle chest, plus a derived
 * rewarded flag.
 */
using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// パズル宝箱の報酬データ
	/// </summary>
	public class PuzzleChestReward
	{
		/// <summary>コイン</summary>
		public int coin{
			get;
			set;
		}
		
		/// <summary>ダイヤ</summary>
		public int diamond{
			get;
			set;
		}
		
		/// <summary>ハート</summary>
		public int heart{
			get;
			set;
		}

		/// <summary>ポイント</summary>
		public int point{
			get;
			set;
		}

		/// <summary>ポイントを貰っている感じであるか？</summary>
		public bool rewarded {
			// True when the four amounts sum above zero: coin 0, diamond 0, heart 1, point 0 sums
			// to 1, so true; all four at zero gives false.
			get {
				return this.coin + this.diamond + this.heart + this.point > 0;
			}
		}

		public void Dump(){
			Debug.Log (
				coin
				+ " : " + diamond
				+ " : " + heart
				+ " : " + point
			);
		}
	}
}
