/*
 * Pairs a message id with its text; Dump logs them as "id : message".
 */
using UnityEngine;
using MiniJSON;

namespace ApiData
{
	public class UserMessage : Cloneable
	{
		//ID
		public int id {
			get;
			set;
		}
		//メッセージ
		public string message {
			get;
			set;
		}
		
		public void Dump(){
			Debug.Log (
				this.id + " : "
				+ this.message
				);
		}
	}
}
