using UnityEngine;
using ApiData;
using MiniJSON;

/// <summary>
/// データ移行３：データ移行実行
/// </summary>
namespace ApiData
{
	/// <summary>
	/// データ移行３：データ移行実行
	/// </summary>
	public class TransferResult {

		/// <summary>
		/// 成功したかどうか
		/// </summary>
		public bool result{
			// Whether the transfer succeeded; result_message holds the server's text.
			get;
			set;
		}

		/// <summary>
		/// リザルトメッセージ
		/// </summary>
		public string result_message{
			get;
			set;
		}

		public void Dump(){
			// Logs only the result flag, not the message.
			Debug.Log(this.result);
		}
	}

}
