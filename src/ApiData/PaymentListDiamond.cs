using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// 水晶の通常課金
	/// </summary>
	public class PaymentListDiamond {
		
		/// <summary>
		/// payment_list.id
		/// </summary>
		public int id{
			// Store product row; product_id is the string the app store uses, while id is the
			// server row key.
			get;
			set;
		}
		
		/// <summary>
		/// payment_list.kind
		/// </summary>
		public int kind{
			get;
			set;
		}
		
		/// <summary>
		/// payment_list.product_id
		/// </summary>
		public string product_id{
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
		/// payment_list.price
		/// </summary>
		public int price{
			// Price and coin are separate values: what the player pays and what they receive.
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
		/// payment_list.limit
		/// </summary>
		public int limit{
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
				+ " : " + kind
				+ " : " + product_id
				+ " : " + name
				+ " : " + price
				+ " : " + coin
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
