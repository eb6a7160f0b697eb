using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// 各プレゼントオブジェクト
	/// </summary>
	public class Obj
	{
		///<summary> キャラ(1:フロント,2:トップサポート,3:ボトムサポート), アイテム(1:XP), 神文字(1:ローカル,2:広告) </summary>
		public int obj_kind {
			// The meaning of the value depends on which kind of object the present is: character,
			// item or god letter.
			get;
			set;
		}
		///<summary> キャラ(User Character, 神文字(インストール後の返却ID)</summary>
		public int obj_id {
			get;
			set;
		}
		///<summary>アイテム、XP用分類(1~:XP)</summary>
		public int obj_value {
			get;
			set;
		}
		/// <summary> ※サーバ未設定データ今は使用されていない。認しにしない </summary>
		public bool is_present {
			// Default false when the server omits it.
			get;
			set;
		}
		
		/// <summary> ※サーバ未設定データ今は使用されていない。認しにしない </summary>
		public bool is_new {
			// Default false when the server omits it.
			get;
			set;
		}
		
		public void Dump(){
			Debug.Log(
				this.obj_kind 
				+ " : " + this.obj_id
				+ " : " + this.obj_value
				+ " : " + this.is_present
				+ " : " + this.is_new
				);
		}
	}
	
	/// <summary>
	/// 各プレゼントデータ
	/// </summary>
	public class PresentData
	{
		/// <summary> present.id </summary>
		public int id {
			// Present record; obj holds the granted object and may be null if the response has
			// none.
			get;
			set;
		}
		/// <summary> present.kind </summary>
		public int kind {
			get;
			set;
		}
		/// <summary> present.type </summary>
		public int type {
			get;
			set;
		}
		/// <summary> present.from_user_id </summary>
		public int from_user_id {
			get;
			set;
		}
		/// <summary> present.user_id </summary>
		public int user_id {
			get;
			set;
		}
		/// <summary> present.status </summary>
		public int status {
			// Status code as sent by the server.
			get;
			set;
		}
		/// <summary> present.obj </summary>
		public Obj obj {
			get;
			set;
		}
		/// <summary> present.title </summary>
		public string title {
			get;
			set;
		}
		/// <summary> present.comment </summary>
		public string comment {
			get;
			set;
		}
		/// <summary> present.from_date </summary>
		public string from_date {
			// Validity window as raw strings; from the fields shown, nothing here checks them.
			get;
			set;
		}
		/// <summary> present.to_date </summary>
		public string to_date {
			get;
			set;
		}
		/// <summary> present.insert_date </summary>
		public string insert_date {
			get;
			set;
		}
		 /// <summary> present.update_date </summary>
		public string update_date {
			get;
			set;
		}

		
		/// <summary>
		/// obj is logged through ToString, so only its type name appears; call obj.Dump for its
		/// fields.
		/// </summary>
		public void Dump(){
			Debug.Log (
				id
				+ " : " + kind
				+ " : " + type
				+ " : " + from_user_id
				+ " : " + user_id
				+ " : " + status
				+ " : " + obj
				+ " : " + title
				+ " : " + comment
				+ " : " + from_date
				+ " : " + to_date
			);
		}
	}
}
