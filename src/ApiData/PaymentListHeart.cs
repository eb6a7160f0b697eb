using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// ハートの課金
	/// </summary>
	public class PaymentListHeart {

		/// <summary>
		/// payment_list.id
		/// </summary>
		public int id{
			// Heart payment row, with the same layout as the coin list: obj fields describe the
			// granted object.
			get;
			set;
		}
		
		/// <summary>
		/// payment_list.type
		/// </summary>
		public int type{
			get;
			set;
		}
		
		/// <summary>
		/// payment_list.name
		/// </summary>
		public string name{
			get;
			set;
		}
		
		/// <summary>
		/// payment_list.coin
		/// </summary>
		public int coin{
			get;
			set;
		}
		
		/// <summary>
		/// payment_list.obj_kind
		/// </summary>
		public int obj_kind{
			get;
			set;
		}
		
		/// <summary>
		/// payment_list.obj_id
		/// </summary>
		public int obj_id{
			get;
			set;
		}
		
		/// <summary>
		/// payment_list.obj_value
		/// </summary>
		public int obj_value{
			get;
			set;
		}
		
		/// <summary>
		/// payment_list.limit
		/// </summary>
		public int limit{
			// Purchase limit as sent; is_limit_over reports whether it has been reached.
			get;
			set;
		}
		
		/// <summary>
		/// payment_list.from_date
		/// </summary>
		public string from_date{
			get;
			set;
		}
		
		/// <summary>
		/// payment_list.to_date
		/// </summary>
		public string to_date{
			get;
			set;
		}
		
		/// <summary>
		/// payment_list.info
		/// </summary>
		public string info{
			get;
			set;
		}

		//リミットオーバーかどうか
		public bool is_limit_over{
			// Server-side flag; the client does not compare limit against any purchase count
			// itself.
			get;
			set;
		}

		///<summary>
		///課金割引タイプ
		///</summary>
		public int sale_type{
			// Discount type code passed through from the server.
			get;
			set;
		}
		
		public void Dump(){
			Debug.Log (
				(id
				+ " : " + type
				+ " : " + name
				+ " : " + coin
				+ " : " + obj_kind
				+ " : " + obj_id
				+ " : " + obj_value
				+ " : " + limit
				+ " : " + from_date
				+ " : " + to_date
				+ " : " + info
				+ " : " + is_limit_over
				+ " : " + sale_type
				));
		}

	}
}
