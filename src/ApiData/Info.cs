using UnityEngine;
using ApiData;
using MiniJSON;

/// <summary>
/// 各イベント情報
/// </summary>
namespace ApiData
{
	/// <summary>
	/// 各イベント情報
	/// </summary>
	public class Info {

		/// <summary>
		/// イベント ID
		/// </summary>
		public int event_id{
			// Event identifier; schedule_id below tells one run of the same event from another.
			get;
			set;
		}

		/// <summary>
		/// 開催スケジュール ID
		/// </summary>
		public int schedule_id{
			get;
			set;
		}

		public int category{
			get;
			set;
		}

		/// <summary>
		/// 名前
		/// </summary>
		public string name{
			get;
			set;
		}

		public int enabled{
			get;
			set;
		}

		public string from_date{
			get;
			set;
		}

		public string to_date{
			get;
			set;
		}

		public int ranking_state{
			get;
			set;
		}

		/// <summary>
		/// Logs all fields on one line separated by " : ", in declaration order.
		/// </summary>
		public void Dump(){
			Debug.Log (
				(this.event_id + " : " + this.schedule_id + " : " + this.category + " : " + this.name + " : " + this.enabled
				+ " : " + this.from_date + " : " + this.to_date + " : " + this.ranking_state));
		}
	}
}
