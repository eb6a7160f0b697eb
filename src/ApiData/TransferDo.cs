using UnityEngine;
using MiniJSON;

/// <summary>
/// データ移行３：データ移行実行
/// </summary>
namespace ApiData
{
	/// <summary>
	/// データ移行３：データ移行実行
	/// </summary>
	public class TransferDo{

		/// <summary>
		///　ユーザ ID
		/// </summary>
		public string user_id{
			// Result of the account transfer: ids and login credentials for the account that was
			// moved.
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

		/// <summary>
		/// 共通アカウントのユーザ ID
		/// </summary>
		public string miladex_user_id{
			get;
			set;
		}

		/// <summary>
		/// LOGIN TABLE（アカウント情報）
		/// </summary>
		public AccountInfo account_info{
			get;
			set;
		}

		/// <summary>
		/// 同端末登録 : true, 違う端末 : false
		/// </summary>
		public bool IsSamePhone = false;

		public void Dump(){
			Debug.Log(
				this.user_id + ":" + this.crypted_user_id + ":" + this.miladex_user_id + ":" + this.account_info
			);
		}
	}

	/// <summary>
	/// Login credentials returned by the transfer.
	/// </summary>
	public class AccountInfo{
		/// <summary>
		/// アカウント
		/// </summary>
		public string acount{
			get;
			set;
		}

		/// <summary>
		/// パスワード
		/// </summary>
		public string password{
			get;
			set;
		}

		public void Dump(){
			// The password is masked so it never reaches the log.
			Debug.Log(
				this.acount + ":" + "********"
			);
		}
	}
}
