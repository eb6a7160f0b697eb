/*
 * Plain data classes for advent entries, their enemy lists and continue settings, filled through
 * public auto-properties and holding no logic beyond the Dump methods. Each Dump writes selected
 * fields to the Unity console as " : "-separated text, and Advent.Dump walks its nested detail
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ApiData{
	public class AdventDetail{
		public string condition{
			get;
			set;
		}
		public int targetAmount{
			get;
			set;
		}
		public void Dump(){
			Debug.Log(condition + " : " + targetAmount);
		}
	}
	
	public class Advent{
		public List<AdventDetail> detail{
			get;
			set;
		}
		
		public int type{
			get;
			set;
		}
		
		public List<int> special{
			get;
			set;
		}
		
		public int specialBonus{
			get;
			set;
		}
		
		public ContinueInfo continueInfo{
			get;
			set;
		}
		
		/// <summary>
		/// Logs type first, then one line per detail entry through AdventDetail.Dump, then each
		/// special value on its own line; null lists are skipped, and specialBonus and continueInfo
		/// are not logged.
		/// </summary>
		public void Dump(){
			Debug.Log(type);
			if(detail != null){
				foreach(AdventDetail d in detail){
					d.Dump();
				}
			}
			if(special != null){
				foreach(int i in special){
					Debug.Log(i);
				}
			}	
		}
		    
	}
	
	public class ContinueInfo{
		public int diamond{
			get;
			set;
		}
		
		public int time{
			get;
			set;
		}
	}
	
	public class AdventInfo{
		/// <summary>
		/// The second argument is zero-padded to two digits, so arguments 7 and 3 give
		/// "list_banner_strongEnemy_7_03.png"; the BANNER and ICON formats below do not pad.
		/// </summary>
		public static readonly string LIST_BANNER_FILE_NAME = "list_banner_strongEnemy_{0}_{1:D2}.png";
		public static readonly string END_DATE_FORMAT = "MM月dd日 HH:mmまで";
		
		public static readonly string BANNER_FILE_NAME = "banner_strongEnemy_{0}_{1}.png";
		public static readonly string ICON_FILE_NAME = "icon_strongEnemy_{0}_{1}.png";
		
		public int id{
			get;
			set;
		}
		public int flag_mult_front{
			get;
			set;
		}
		public string end_date{
			get;
			set;
		}
		public string bg_ver{
			get;
			set;
		}
		public int title_img_ver{
			get;
			set;
		}
		public int list_ver{
			get;
			set;
		}
		public List<EnemyList> enemy_list{
			get;
			set;
		}
	
		public void Dump(){
			Debug.Log(id + " : " + flag_mult_front + " : " + end_date + " : " + title_img_ver + " : " + list_ver + " : " + enemy_list);
		}
	}
	
	public class EnemyList{
		public int advent_id{
			get;
			set;
		}
		public string description{
			get;
			set;
		}
		public int difficulty{
			get;
			set;
		}
		public int enemy_id{
			get;
			set;
		}
		public int gift_id{
			get;
			set;
		}
		public int heart{
			get;
			set;
		}
		public string name{
			get;
			set;
		}
		public string target_1{
			get;
			set;
		}
		public string target_2{
			get;
			set;
		}
		public string target_3{
			get;
			set;
		}
		public string difficulty_img{
			get;
			set;
		}
		public int difficulty_img_ver{
			get;
			set;
		}
		public int target_type{
			get;
			set;
		}
		public int target_value_1{
			get;
			set;
		}
		public int target_value_2{
			get;
			set;
		}
		public int target_value_3{
			get;
			set;
		}
		public List<int> chargeup_list{
			get;
			set;
		}
		public List<int> timeloss_list{
			get;
			set;
		}
		public int chargeup_value{
			get;
			set;
		}
		
		/// <summary>
		/// Covers the identity, reward and target fields only; difficulty_img, its version, the
		/// chargeup and timeloss lists and chargeup_value are left out of the log line.
		/// </summary>
		public void Dump(){
			Debug.Log(advent_id + " : " + 
			description + " : " + 
			difficulty + " : " + 
			enemy_id + " : " + 
			gift_id + " : " + 
			heart + " : " + 
			name + " : " + 
			target_1 + " : " + 
			target_2 + " : " + 
			target_3 + " : " + 
			target_type + " : " + 
			target_value_1 + " : " + 
			target_value_2 + " : " + 
			target_value_3
		    );
	
		}
	}
}
