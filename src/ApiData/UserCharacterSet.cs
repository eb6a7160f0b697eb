/*
 * Records which character ids fill the front, support, bottom and top slots for one user.
 */
using UnityEngine;
using MiniJSON;

namespace ApiData
{
	public class UserCharacterSet : Cloneable
	{
		public int user_id {
			get;
			set;
		}
		//フロントキャラID
		public int front_chara_id {
			get;
			set;
		}
		//サポートキャラID
		public int support_chara_id {
			get;
			set;
		}
		//ボトムキャラID
		public int bottom_chara_id {
			get;
			set;
		}
		//トップキャラID
		public int top_chara_id {
			get;
			set;
		}

		/// <summary>
		/// Logs only user_id and the front and support ids; bottom and top are left out.
		/// </summary>
		public void Dump(){
			Debug.Log(this.user_id + " : " +  this.front_chara_id + " : " + this.support_chara_id);
		}
	}
}
