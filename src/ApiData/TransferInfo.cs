using UnityEngine;
using ApiData;
using MiniJSON;

/// <summary>
/// データ移行１：移行コード発行
/// </summary>
namespace ApiData
{
	/// <summary>
	/// データ移行１：移行コード発行
	/// </summary>
	public class TransferInfo {

		/// <summary>
		/// ユーザ ID
		/// </summary>
		public string user_id{
			// Transfer code issued for moving this account.
			get;
			set;
		}
		
		/// <summary>
		/// 移行コード
		/// </summary>
		public string code{
			get;
			set;
		}

		/// <summary>
		/// 状態
		/// </summary>
		public string status{
			get;
			set;
		}

		/// <summary>
		/// 移行コードの有効期限
		/// </summary>
		public string limit_date{
			// Expiry date as a raw string.
			get;
			set;
		}

		/// <summary>
		/// 暗号化ユーザ ID
		/// </summary>
		public string crypted_user_id{
			get;
			set;
		}

		public void Dump(){
			Debug.Log(
				this.user_id + " : " + this.code + " : " + this.status + " : " + this.limit_date + " : " + this.crypted_user_id
			);
		}
	}

}
