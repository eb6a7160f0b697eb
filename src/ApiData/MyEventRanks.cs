using System.Collections.Generic;
using UnityEngine;
using ApiData;
using MiniJSON;

/// <summary>
/// 自分のイベントランキング情報
/// </summary>
namespace ApiData
{
	/// <summary>
	/// 自分のイベントランキング情報
	/// </summary>
	public class MyEventRanks {

		/// <summary>
		/// <para>ランキングリストの数。</para>
		/// </summary>
		public int count{
			get;
			set;
		}

		/// <summary>
		/// ランキングリスト
		/// </summary>
		public List<object> all{
			// Raw list items from the JSON response, left untyped; count is sent separately and is
			// never checked against all.
			get;
			set;
		}

		/// <summary>
		/// 自分の情報
		/// </summary>
		public RankingFriend my{
			get;
			set;
		}

		/// <summary>
		/// イベント情報
		/// </summary>
		public Info info{
			get;
			set;
		}

		/// <summary>
		/// Logs the list and nested objects through their ToString, so it shows type names, not
		/// their contents.
		/// </summary>
		public void Dump(){
			Debug.Log (
				(count + " : " + all + " : " + my + " : " + info)
			);
		}
	}
}
