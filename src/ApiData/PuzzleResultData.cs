/*
 * Carries the result of one puzzle run: score and high score, whether the high score was renewed,
 * coins, and the point and score bonus figures with their rates. Every member is a plain settable
 * int filled from outside, and Dump logs all nine in declaration order.
 */
using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// パズルリザルトデータ
	/// </summary>
	public class PuzzleResultData
	{

		/// <summary>スコアボーナス</summary>
		public int bonus_score {
			get;
			set;
		}

		/// <summary>スコアボーナス係数</summary>
		public int bonus_score_rate {
			get;
			set;
		}

		/// <summary>コイン</summary>
		public int coin {
			get;
			set;
		}

		/// <summary>ハイスコア</summary>
		public int high_score {
			get;
			set;
		}

		/// <summary>ハイスコアを更新出来た場合には 1</summary>
		public int high_score_renew {
			// Stored as an int rather than a bool; per the summary, 1 means the high score was
			// renewed by this run.
			get;
			set;
		}

		/// <summary>スコア</summary>
		public int score {
			get;
			set;
		}

		/// <summary>ポイント</summary>
		public int point {
			get;
			set;
		}

		/// <summary>ポイント加算数</summary>
		public int point_add {
			get;
			set;
		}

		/// <summary>ポイント加算係数</summary>
		public int point_rate {
			get;
			set;
		}

		public void Dump(){
			Debug.Log (
				this.bonus_score 
				+ " : " + this.bonus_score_rate
				+ " : " + this.coin
				+ " : " + this.high_score
				+ " : " + this.high_score_renew
				+ " : " + this.score
				+ " : " + this.point
				+ " : " + this.point_add
				+ " : " + this.point_rate
			);
		}

	}
}
