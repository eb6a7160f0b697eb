/*
 * Holds the player's account state: id and name, level and exp, character and friend limits,
 * heart, coin and diamond balances, key dates, linked ids, transfer code status, and beginner and
 * rookie settings. is_rookie is the only member not stored: it is computed from level and
 * rookie_limit.
 */
using UnityEngine;
using MiniJSON;

namespace ApiData
{
	public class UserInfo : Cloneable
	{
		//ユーザID
		public string user_id {
			get;
			set;
		}
		//ユーザ名
		public string name {
			get;
			set;
		}
		//レベル
		public int level {
			get;
			set;
		}
		//経験値
		public int exp {
			get;
			set;
		}
		//取得可能数
		public int max_character {
			get;
			set;
		}
		//取得可能数
		public int max_friend {
			get;
			set;
		}
		//ハート
		public int heart {
			get;
			set;
		}
		//拡張ハート
		public int ext_heart {
			get;
			set;
		}
		//ハートを増やすの前回回復日時
		public string heart_date {
			get;
			set;
		}
		//コイン
		public int coin {
			get;
			set;
		}
		//ダイヤ
		public int diamond {
			get;
			set;
		}
		//ダイヤ
		public int free_diamond {
			get;
			set;
		}
		//最後ログインした日付
		public string login_date {
			get;
			set;
		}
		//登録した日付
		public string insert_date {
			get;
			set;
		}
		//更新した日付
		public string update_date {
			get;
			set;
		}
		//ユーザハイスコアのID
		public int high_score {
			get;
			set;
		}
		//暗号化ユーザID
		public string crypted_user_id {
			get;
			set;
		}
		
		//漫画ONEのユーザID
		public string mangaone_user_id {
			get;
			set;
		}

		// 移行コードのステータス
		public string transfer_code{
			get;
			set;
		}

		//ビギナーフラグ
		public bool is_beginner{
			get;
			set;
		}

		//ビギナーのレベル上限
		public int beginner_level{
			get;
			set;
		}
		
		//入門フラグ
		public bool is_rookie{
			get{
				// Computed on each read: level 5 with rookie_limit 10 gives true, level 10 gives
				// false, and while rookie_limit is 0, any level of 0 or more gives false.
				return this.level < this.rookie_limit;
			}
			// The setter throws its value away, so assigning is_rookie has no effect and the
			// result always comes from level and rookie_limit.
			set{
			}
		}
		
		//入門レベル上限
		public int rookie_limit{
			get;
			set;
		}

		public void Dump(){
			// Logs every property except transfer_code, joined by " : ", with is_rookie evaluated
			// at the moment of the call.
			Debug.Log (
				this.user_id + " : "
				+ this.name + " : "
				+ this.level + " : "
				+ this.exp + " : "
				+ this.max_character + " : "
				+ this.max_friend + " : "
				+ this.heart + " : "
				+ this.ext_heart + " : "
				+ this.heart_date + " : "
				+ this.coin + " : "
				+ this.diamond + " : "
				+ this.free_diamond + " : "
				+ this.login_date + " : "
				+ this.insert_date + " : "
				+ this.update_date + " : "
				+ this.high_score + " : "
				+ this.crypted_user_id + " : "
				+ this.mangaone_user_id + " : "
				+ this.is_beginner + " : "
				+ this.beginner_level + " : "
				+ this.is_rookie + " : "
				+ this.rookie_limit
			);
		}
	}
}
