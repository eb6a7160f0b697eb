/*
 * Plain data holders for API responses in several areas: battle, enemies, event bingo and
 * rankings, friends, gacha, items, login bonuses and missions. Each class is a set of public
 * auto-properties whose snake_case names are used as they stand. Objects nest: EventBingoInfo
 * holds BingoInfo entries, EventBingoReward holds SheetInfo entries which hold BingoReward
 * entries, EventInfo holds EventRankingList entries, EventNextReward holds a RewardItem,
 * GachaHistory holds GachaHistoryItem entries, LoginBonusData holds a Now and a Next, and
 * MissionReward pairs a Mission with a PresentData. Every class except GachaHistoryItem has a Dump
 * that writes selected fields to the Unity log joined by " : ", and no Dump calls a child's Dump.
 * EnemyData alone can fill itself from a master record through Setup.
 */
using System.Collections.Generic;

namespace ApiData
{
	//----------------------------------------
	// バトル対戦データ
	//----------------------------------------

	public class BattleInfo
	{
		public BattleInfo() {}

		/// <summary>
		/// 対戦ゲームID
		/// </summary>
		public int game_id { get; set; }

		/// <summary>
		/// 対戦バナー
		/// </summary>
		public string banner { get; set; }

        public void Dump()
        {
            // A null banner prints as nothing, because string concatenation treats null as an
            // empty string.
            UnityEngine.Debug.Log(game_id + " : " + banner);
        }
	}

    /// <summary>
    /// 敵データ
    /// </summary>
    public class EnemyData
    {
        /// <summary>
        /// 敵ID
        /// </summary>
        public int id { get; set; }
		/// <summary>
		/// 賢者の入り口から数来た敵の名前
		/// </summary>
        public string name { get; set; }
		/// <summary>
		/// 賢者の入り口から数来た敵から得られるコイン
		/// </summary>
        public int coin { get; set; }
		/// <summary>
		/// 賢者の入り口から数来た敵のHP
		/// </summary>
        public int hp { get; set; }
		/// <summary>
		/// 賢者の入り口から数来た敵のキャラID
		/// </summary>
        public int chara_id { get; set; }
		/// <summary>
		/// 賢者の入り口から数来た敵のキャラ進化状態
		/// </summary>
        public int evolution { get; set; }
        
        public void Dump()
        {
            // Logs all six properties in declaration order, so the fields of each line can be
            // matched by position.
            UnityEngine.Debug.Log(id + " : " + name + " : " + coin + " : " + hp + " : " + chara_id + " : " + evolution);
        }

        /**
    	 * マスターデータセットアップ
    	 */
        public void Setup(MasterData.EnemyMaster master)
        {
            // Copies only id, name, coin and hp from the master record. chara_id and evolution
            // keep whatever they already held, which is 0 on a new instance. A null master throws
            // NullReferenceException at this first read.
            id = master.id;
            name = master.name;
            coin = master.coin;
            hp = master.hp;
        }
	}

	//----------------------------------------
	// イベント情報
	//----------------------------------------
	public class EventBingoInfo
	{
		public EventBingoInfo() {}

		/// <summary>
		/// Not initialised here, so it stays null until something assigns it; code that walks the
		/// entries has to handle null.
		/// </summary>
		public List<BingoInfo> bingo_info { get; set; }

		/// <summary>
		/// The comp_reward_obj_id, _kind and _value trio follows the same kind, id and value shape
		/// that RewardItem, GachaGift and BingoReward use for a reward.
		/// </summary>
		public int comp_reward_obj_id { get; set; }

		public int comp_reward_obj_kind { get; set; }

		public int comp_reward_obj_value { get; set; }

		public int play_group_id { get; set; }

		public int play_sheet_id { get; set; }

		/// <summary>
		/// Also null until assigned.
		/// </summary>
		public List<int> group_list { get; set; }

        public void Dump()
        {
            // Concatenating a List calls List<T>.ToString, so the log shows the list's type name
            // rather than its elements, and a null list prints as nothing.
            UnityEngine.Debug.Log(bingo_info + " : " + comp_reward_obj_id + " : " + comp_reward_obj_kind + " : " + comp_reward_obj_value + " : " + play_group_id + " : " + play_sheet_id + " : " + group_list);
        }
	}

	public class BingoInfo
	{
		public BingoInfo() {}

		public bool clear { get; set; }

		public int mission_id { get; set; }

		public string text { get; set; }

		/// <summary>
		/// current and max are two separate counts. Nothing in this class relates them to each
		/// other, so any progress ratio or completion test has to be worked out by the caller.
		/// </summary>
		public int current { get; set; }

		public int max { get; set; }

        public void Dump()
        {
            UnityEngine.Debug.Log(clear + " : " + mission_id + " : " + text + " : " + current + " : " + max);
        }
	}

	public class EventBingoReward
	{
		public EventBingoReward() {}

		public int play_group_id { get; set; }

		public int play_sheet_id { get; set; }

		public List<SheetInfo> sheet_info { get; set; }

        public void Dump()
        {
            // sheet_info prints as the List type name, not as the sheets it holds.
            UnityEngine.Debug.Log(play_group_id + " : " + play_sheet_id + " : " + sheet_info);
        }
	}

	public class SheetInfo
	{
		public SheetInfo() {}

		/// <summary>
		/// Dates in these classes stay strings. In the code shown, only
		/// ApiDataManager.IsEventOutdated parses any of them, and only EventInfo's to_date and
		/// info_end.
		/// </summary>
		public string to_date { get; set; }

		public int group_id { get; set; }

		public int sheet_id { get; set; }

		public int sheet_order { get; set; }

		/// <summary>
		/// Each SheetInfo carries its own list of line rewards, so rewards are grouped per sheet,
		/// and sheet_order is a plain number with no sorting applied here.
		/// </summary>
		public List<BingoReward> bingo_reward { get; set; }

        public void Dump()
        {
            UnityEngine.Debug.Log(to_date + " : " + group_id + " : " + sheet_id + " : " + sheet_order + " : " + bingo_reward);
        }
	}

	public class BingoReward
	{
		public BingoReward() {}

		public int bingo_line { get; set; }

		public int obj_kind { get; set; }

		public int obj_id { get; set; }

		public int obj_value { get; set; }

		/// <summary>
		/// Kept per reward line, separate from the clear flag on each BingoInfo mission.
		/// </summary>
		public bool clear { get; set; }

        public void Dump()
        {
            UnityEngine.Debug.Log(bingo_line + " : " + obj_kind + " : " + obj_id + " : " + obj_value + " : " + clear);
        }
	}

	public class EventRankingList
	{
		public EventRankingList() {}

		public int event_id { get; set; }

		public int schedule_id { get; set; }

		public int category { get; set; }

		public string name { get; set; }

		/// <summary>
		/// An int rather than a bool, so callers compare against a number instead of testing true
		/// or false.
		/// </summary>
		public int enabled { get; set; }

		public string from_date { get; set; }

		public string to_date { get; set; }

		public int ranking_state { get; set; }

        public void Dump()
        {
            UnityEngine.Debug.Log(event_id + " : " + schedule_id + " : " + category + " : " + name + " : " + enabled + " : " + from_date + " : " + to_date + " : " + ranking_state);
        }
	}

	public class EventInfo
	{
		public EventInfo() {}

		//=========================
		// 旧データからの流用
		//=========================

		/// <summary>
		/// ゲームID
		/// </summary>
		public int id { get; set; }

		/// <summary>
		/// イベントタイプ
		/// </summary>
		public int type { get; set; }

		/// <summary>
		/// イベント名
		/// </summary>
		public string name { get; set; }

		/// <summary>
		/// 開催開始日
		/// </summary>
		public string from_date { get; set; }

		/// <summary>
		/// 開催終了日
		/// </summary>
		public string to_date { get; set; }

		/// <summary>
		/// イベント開始日
		/// </summary>
		public string info_start { get; set; }

		/// <summary>
		/// イベント終了日
		/// </summary>
		public string info_end { get; set; }

		/// <summary>
		/// コモンレアの出現確率
		/// </summary>
		public int normal_rate { get; set; }
		/// <summary>
		/// レアの出現確率
		/// </summary>
		public int rare_rate { get; set; }
		/// <summary>
		/// スーパーレアの出現確率
		/// </summary>
		public int rare2_rate { get; set; }
		/// <summary>
		/// エクストラキャラの出現確率
		/// </summary>
		public int event_rate { get; set; }

		/// <summary>
		/// イベント内容 XX from XX to XX... カンマ区切り
		/// </summary>
		public string event_opt { get; set; }

		/// <summary>
		/// 画像ディレクトリバージョン
		/// </summary>
		public int img_ver { get; set; }

		/// <summary>
		/// 背景ディレクトリバージョン
		/// </summary>
		public int bg_ver { get; set; }


		//=========================
		// 新規追加データ
		//=========================

		public int current_schedule_id { get; set; }

		public int current_ranking_category { get; set; }

		/// <summary>
		/// Null until assigned, like the other lists here.
		/// </summary>
		public List<EventRankingList> event_ranking_list { get; set; }

		public bool is_ranking_open { get; set; }

		public int reward_category { get; set; }

		/// <summary>
		/// Held as a string, while the other character ids in these classes are ints, so it must be
		/// parsed before it can be compared with them.
		/// </summary>
		public string pickup_chara_id { get; set; }

		public int flag_mult_front { get; set; }

		public int icon_type { get; set; }

        public void Dump()
        {
            // Logs every property in declaration order, with event_ranking_list shown as the List
            // type name.
            UnityEngine.Debug.Log(id + " : " + type + " : " + name + " : " + from_date + " : " + to_date + " : " + info_start + " : " + info_end + " : " + normal_rate + " : " + rare_rate + " : " + rare2_rate + " : "
                + event_rate + " : " + event_opt + " : " + img_ver + " : " + bg_ver + " : " + current_schedule_id + " : " + current_ranking_category + " : " + event_ranking_list + " : " + is_ranking_open + " : "
                + reward_category + " : " + pickup_chara_id + " : " + flag_mult_front + " : " + icon_type);
        }
	}

	public class EventNextReward
	{
		public EventNextReward() {}

		public int next_point { get; set; }

		public int rest_point { get; set; }

		public int total_point { get; set; }

		public RewardItem reward { get; set; }

        public void Dump()
        {
            // total_point is left out. reward prints through RewardItem's default ToString, which
            // gives the type name, not RewardItem.Dump.
            UnityEngine.Debug.Log(next_point + " : " + rest_point + " : " + reward);
        }
	}

	public class RewardItem
	{
		public RewardItem() {}

		public int obj_kind { get; set; }

		public int obj_id { get; set; }

		public int obj_value { get; set; }

        public void Dump()
        {
            UnityEngine.Debug.Log(obj_kind + " : " + obj_id + " : " + obj_value);
        }
	}

	public class EventPoint
	{
		public EventPoint() {}

		/// <summary>
		/// Holds the event id; ApiDataManager.RequestEventPoint sends its event_id under this same
		/// field name on the request side.
		/// </summary>
		public int game_id { get; set; }

		public int event_point { get; set; }

		public int total_point { get; set; }

        public void Dump()
        {
            // Logs only event_point; game_id and total_point are not written.
            UnityEngine.Debug.Log(event_point);
        }
	}

	//
	// フレンド系
	//

	public class FriendSearchResult
	{
		public FriendSearchResult() {}

		public string crypted_user_id { get; set; }
		/// <summary>
		/// follower and following are separate flags, so both, one or neither can be true.
		/// </summary>
		public bool follower { get; set; }
		public bool following { get; set; }
		public int front_chara_id { get; set; }
		public int front_chara_level { get; set; }
		public int level { get; set; }
		public string name { get; set; }
		/// <summary>
		/// Typed as object, so it holds whatever value is assigned. Dump prints its ToString, and a
		/// caller has to check the runtime type before using it as a number.
		/// </summary>
		public object support_chara_id { get; set; }
		public int user_id { get; set; }
		public int high_score { get; set; }
		public int evolution { get; set; }
		public string login_date { get; set; }
		public bool is_heart { get; set; }
		/// <summary>
		/// True for any evolution above zero. Zero and negative values both count as not evolved,
		/// for example evolution 2 gives true and 0 gives false.
		/// </summary>
		public bool isEvole{ get{ return evolution>0; } }

		public void Dump() {
			// is_heart and isEvole are not logged.
			UnityEngine.Debug.Log(this.crypted_user_id +" : "+this.follower +" : "+ this.following +" : "+ this.front_chara_id +" : "+ this.front_chara_level +" : "+ this.level +" : "+ this.name +" : "+ this.support_chara_id +" : "+ this.user_id +" : "+ this.high_score +" : "+ this.evolution +" : "+ this.login_date);
		}
	}
	//
	// ガチャ系
	//
	public class GachaGift
	{
	    /// <summary>
		/// 景品の種別
		/// </summary>
        public int obj_kind { get; set; }
	    /// <summary>
		/// 景品の種別毎のID
		/// </summary>
        public int obj_id { get; set; }
	    /// <summary>
		/// 景品の種別毎のID毎の値
		/// </summary>
        public int obj_value { get; set; }

        public void Dump(){
            UnityEngine.Debug.Log(obj_kind + " : " + obj_id + " : " + obj_value);
        }
	}

	public class GachaHistory
	{
	    /// <summary>
		/// ガチャマスターのID
		/// </summary>
        public int gasha_id { get; set; }
	    /// <summary>
		/// ガチャを実行した日時
		/// </summary>
        public string insert_date { get; set; }
	    /// <summary>
		/// ガチャの景品アイテム
		/// </summary>
        public List<GachaHistoryItem> item { get; set; }
	    /// <summary>
		/// ガチャ名
		/// </summary>
        public string name { get; set; }
	    /// <summary>
		/// ガチャの種別
		/// </summary>
        public int num { get; set; }

        public void Dump()
        {
            // item prints as the List type name, so the individual prizes do not appear in this
            // line.
            UnityEngine.Debug.Log(gasha_id + " : " + insert_date + " : " + item + " : " + name + " : " + num);
        }
	}

	/// <summary>
	/// Same kind, id and value shape as GachaGift but a separate type with no Dump, so the two are
	/// not interchangeable without copying fields.
	/// </summary>
	public class GachaHistoryItem
	{
	    /// <summary>
		/// 景品の種別
		/// </summary>
        public int obj_kind { get; set; }
	    /// <summary>
		/// 景品の種別毎のID
		/// </summary>
        public int obj_id { get; set; }
	    /// <summary>
		/// 景品の種別毎のID毎の値
		/// </summary>
        public int obj_value { get; set; }
	}

	public class GachaList
	{
		/// <summary>
		/// ガチャの説明文
		/// </summary>
		public string description { get; set; }
	    /// <summary>
		/// ガチャの表示／非表示
		/// </summary>
        public int enabled { get; set; }
	    /// <summary>
		/// ガチャ表示された日時
		/// </summary>
        public string from_date { get; set; }
	    /// <summary>
		/// ガチャのグループ ID
		/// </summary>
        public int group_id { get; set; }
	    /// <summary>
		/// ガチャのID
		/// </summary>
        public int id { get; set; }
	    /// <summary>
		/// ガチャの回数制限
		/// </summary>
        public int limit { get; set; }
	    /// <summary>
		/// ガチャ名
		/// </summary>
        public string name { get; set; }
	    /// <summary>
		/// ガチャの種別内回数
		/// </summary>
        public int num { get; set; }
	    /// <summary>
		/// 使用するアイテムID
		/// </summary>
        public int payment_id { get; set; }
	    /// <summary>
		/// 使用するアイテム個数
		/// </summary>
        public int payment_num { get; set; }
	    /// <summary>
		/// ガチャの種別レートID
		/// </summary>
        public int rate_group_id { get; set; }
	    /// <summary>
		/// ガチャが消える日時
		/// </summary>
        public string to_date { get; set; }
	    /// <summary>
		/// ガチャの種別
		/// </summary>
        public int type { get; set; }
	    /// <summary>
		/// ピックアップガチャかどうか
		/// </summary>
        public int pickup { get; set; }
	    /// <summary>
		/// ガチャの対象になっているイベントID
		/// </summary>
        public int event_id { get; set; }
	    /// <summary>
		/// 当選回数など実行回数をリセットするかどうか
		/// </summary>
        public int reset_type { get; set; }

        /// <summary>
        /// 実行回数
        /// </summary>
        public int num_do { get; set; }

        /// <summary>
        /// 回した数のステップ数
        /// </summary>
        public int step { get; set; }

        /// <summary>
        /// ステップ数の上限値 0だとガチャ回数無制限
        /// </summary>
        public int max_step { get; set; }

        /// <summary>
        /// 初回回数
        /// </summary>
        public int flag_first { get; set; }

        /// <summary>
        /// アピールID（これが入っていたら告知用バナーを出す）
        /// </summary>
        public int appeal_id { get; set; }

        /// <summary>
        /// アピールタイトル
        /// </summary>
        public string appeal_title { get; set; }

        /// <summary>
        /// アピールURL
        /// </summary>
        public string appeal_url { get; set; }

        /// <summary>
        /// ガチャ対象のピックアップキャラIDリスト
        /// </summary>
        public List<int> pickup_id_list { get; set; }



        public void Dump()
        {
            // Stops at flag_first. num_do, appeal_id, appeal_title, appeal_url and pickup_id_list
            // are not logged.
            UnityEngine.Debug.Log(description + " : " + enabled + " : " + from_date + " : " + group_id + " : " + id + " : " + limit + " : " + name + " : " + num + " : " + payment_id
                                 + " : " + payment_num + " : " + rate_group_id + " : " + to_date + " : " + type + " : " + pickup + " : " + event_id + " : " + reset_type + " : "
                                 + step + " : " + max_step + " : " + flag_first);
        }
	}

	public class GachaResult
	{
	    /// <summary>
		/// キャラマスターのID
		/// </summary>
        public int chara_id { get; set; }
	    /// <summary>
		/// スキルの現在の経験値
		/// </summary>
        public int skill_exp { get; set; }
	    /// <summary>
		/// スキルの現在のレベル
		/// </summary>
        public int skill_lv { get; set; }
	    /// <summary>
		/// スキルの修行可能なレベル
		/// </summary>
        public int skill_lvmax { get; set; }
	    /// <summary>
		/// スキルの進んだレベル
		/// </summary>
        public int skill_lvup { get; set; }
	    /// <summary>
		/// ガチャの結果キャラのハート数
		/// </summary>
        public int heart { get; set; }
	    /// <summary>
		/// ガチャの引いた回数
		/// </summary>
        public int num { get; set; }
	    /// <summary>
		/// ガチャの結果キャラを今回ゲットしたかどうか
		/// </summary>
        public int exist { get; set; }
	    /// <summary>
		/// 景品の種別
		/// </summary>
        public int obj_kind { get; set; }
	    /// <summary>
		/// 景品の種別毎のID
		/// </summary>
        public int obj_id { get; set; }
	    /// <summary>
		/// 景品の種別毎のID毎の値
		/// </summary>
        public int obj_value { get; set; }

        public void Dump()
        {
            // Logs all eleven properties in declaration order.
            UnityEngine.Debug.Log(chara_id + " : " + skill_exp + " : " + skill_lv + " : " + skill_lvmax + " : " + skill_lvup + " : " + heart + " : " + num + " : " + exist + " : "
                                 + obj_kind + " : " + obj_id + " : " + obj_value);
        }
	}

	public class ItemList
	{
		public ItemList() {}

		public int user_id { get; set; }

		public int item_id { get; set; }

		public int num { get; set; }

		public string insert_date { get; set; }

		public string update_date { get; set; }

		public void Dump()
		{
            // Logs every property, with both dates as their raw strings.
            UnityEngine.Debug.Log(user_id + " : " + item_id + " : " + num + " : " + insert_date + " : " + update_date);
		}
	}

	//
	// ログインボーナス系
	//

	public class Now
	{
		/// <summary>
		/// Now and Next have identical properties but are distinct types, so a value of one cannot
		/// be assigned where the other is expected.
		/// </summary>
		public Now() {}

		public int obj_kind { get; set; }

		public int obj_id { get; set; }

		public int obj_value { get; set; }

		public bool is_present { get; set; }

		public bool is_new { get; set; }

        public void Dump()
        {
            // Logs all five properties of the current login reward.
            UnityEngine.Debug.Log(obj_kind + " : " + obj_id + " : " + obj_value + " : " + is_present + " : " + is_new);
        }
	}

	public class Next
	{
		public Next() {}

		public int obj_kind { get; set; }

		public int obj_id { get; set; }

		public int obj_value { get; set; }

		public bool is_present { get; set; }

		public bool is_new { get; set; }

        public void Dump()
        {
            // Same layout as Now.Dump.
            UnityEngine.Debug.Log(obj_kind + " : " + obj_id + " : " + obj_value + " : " + is_present + " : " + is_new);
        }
	}

	public class LoginBonusData
	{
		public LoginBonusData() {}

		public int type { get; set; }

		public string title { get; set; }

		public int days { get; set; }

		/// <summary>
		/// Null until assigned; the login bonus can therefore arrive without a current or next
		/// entry filled in.
		/// </summary>
		public Now now { get; set; }

		public Next next { get; set; }

		public string from_date { get; set; }

		public string to_date { get; set; }

		public string comment { get; set; }

        public void Dump()
        {
            // comment is not logged, and now and next print as their type names, since neither
            // class overrides ToString.
            UnityEngine.Debug.Log(type + " : " + title + " : " + days + " : " + now + " : " + next + " : " + from_date + " : " + to_date);
        }
	}

	//
	// ミッション系
	//

	public class MissionInfo
	{
		public MissionInfo() {}

		public int id { get; set; }

		public int category { get; set; }

		public string text { get; set; }

		public int state { get; set; }

		/// <summary>
		/// MissionInfo has key1 where Mission has control_id and check_1, and otherwise shares
		/// Mission's field names.
		/// </summary>
		public int key1 { get; set; }

		public int check_2 { get; set; }

		public int check_3 { get; set; }

		public int obj_kind { get; set; }

		public int obj_id { get; set; }

		public int obj_value { get; set; }

		public int clear_id { get; set; }

		public void Dump()
		{
            // check_2 and clear_id are not logged, so this line has nine fields where Mission.Dump
            // has eleven.
            UnityEngine.Debug.Log(id + " : " + category + " : " + text + " : " + state + " : " + key1 + " : " + check_3 + " : " + obj_kind + " : " + obj_id + " : " + obj_value);
		}
	}

	public class Mission
	{
		public Mission() {}

		public int id { get; set; }

		public int category { get; set; }

		public string text { get; set; }

		public int control_id { get; set; }

		public int check_1 { get; set; }

		public int check_2 { get; set; }

		public int check_3 { get; set; }

		public int obj_kind { get; set; }

		public int obj_id { get; set; }

		public int obj_value { get; set; }

		public int clear_id { get; set; }

		public void Dump()
		{
            // Logs all eleven Mission properties in declaration order.
            UnityEngine.Debug.Log(id + " : " + category + " : " + text + " : " + control_id + " : " + check_1 + " : " + check_2 + " : " + check_3 + " : " + obj_kind + " : " + obj_id + " : " + obj_value + " : " + clear_id);
		}
	}

	public class MissionReward
	{
		public MissionReward() {}

		public Mission mission { get; set; }

		public PresentData present { get; set; }

        public void Dump()
        {
            // mission prints as its type name, since Mission has no ToString override.
            UnityEngine.Debug.Log(mission + " : " + present);
        }
	}
}
