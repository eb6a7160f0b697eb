using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// 水晶の課金行歴
	/// </summary>
	public class PaymentHistory {

		/// <summary>
		/// <para>カウント</para>
		/// </summary>
		public int num{
			// Count field as sent by the server.
			get;
			set;
		}

		/// <summary>
		/// <para>川砂の代金購入日時</para>
		/// </summary>
		public string insert_date{
			get;
			set;
		}

		public void Dump(){
			Debug.Log (
				num
				+ " : " + insert_date
			);
		}

	}
}
