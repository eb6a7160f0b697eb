/*
 * Gives typed access to user data held in a dictionary keyed by UserDataType. Plain
 * auto-properties hold puzzle, gacha and settings state outside the dictionary. Most getters cast
 * the stored object directly, so a value of another type throws InvalidCastException. Some getters
 * check Contains and return null, one substitutes an empty list, and the count getters reparse the
 * stored value's string form. The VFX properties combine the character set with MasterDataManager
 * lookups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MasterData;

public class UserDataProxy
{
    /// <summary>
    /// Holds the caller's dictionary by reference, so later changes by the caller are seen here,
    /// and UserItem writes are seen by the caller. Through the non-generic IDictionary indexer, a
    /// missing key reads as null instead of throwing.
    /// </summary>
    private IDictionary m_DataSource;
    /// <summary>
    /// Plain fields defaulting to 1, not backed by the dictionary.
    /// </summary>
    public int FrontSkillLv = 1;
    public int SubSkillLv = 1;
    public UserDataProxy(Dictionary<UserDataType, object> dataDict)
    {
        m_DataSource = dataDict;
    }
    public ApiData.UserInfo UserInfoData
    {
        get
        {
            return (ApiData.UserInfo)m_DataSource[UserDataType.INFO];
        }
    }
    public int FrontChara
    {
        get
        {
            // CHARACTER_SET must hold a UserCharacterSet. A missing entry reads as null, and
            // dereferencing it throws NullReferenceException; the other slot getters below behave
            // the same way.
            return ((ApiData.UserCharacterSet)m_DataSource[UserDataType.CHARACTER_SET]).front_chara_id;
        }
    }
    public int SupportChara
    {
        get
        {
            return ((ApiData.UserCharacterSet)m_DataSource[UserDataType.CHARACTER_SET]).support_chara_id;
        }
    }
    public int BottomChara
    {
        get
        {
            return ((ApiData.UserCharacterSet)m_DataSource[UserDataType.CHARACTER_SET]).bottom_chara_id;
        }
    }
    public int TopChara
    {
        get
        {
            return ((ApiData.UserCharacterSet)m_DataSource[UserDataType.CHARACTER_SET]).top_chara_id;
        }
    }
    public ApiData.UserCharacterSet UserPartyChara
    {
        get
        {
            return (ApiData.UserCharacterSet)m_DataSource[UserDataType.CHARACTER_SET];
        }
    }
    public List<ApiData.UserCharacter> UserCharacters
    {
        get
        {
            // A missing key yields null here rather than an empty list.
            return (List<ApiData.UserCharacter>)m_DataSource[UserDataType.CHARACTER_LIST];
        }
    }
    public List<ApiData.GachaList> ListGacha
    {
        get
        {
            // Gacha and payment lists are cast straight from the dictionary with no fallback, so
            // absent keys read as null.
            return (List<ApiData.GachaList>)m_DataSource[UserDataType.GASHA_LIST];
        }
    }

    public List<ApiData.GachaResult> ListGachaResult
    {
        get
        {
            return (List<ApiData.GachaResult>)m_DataSource[UserDataType.GASHA_RESULT];
        }
    }
    public List<ApiData.GachaGift> ListGachaGift
    {
        get
        {
            return (List<ApiData.GachaGift>)m_DataSource[UserDataType.GASHA_GIFT];
        }
    }
    public List<ApiData.PaymentListDiamond> ListPaymentDiamond
    {
        get
        {
            return (List<ApiData.PaymentListDiamond>)m_DataSource[UserDataType.PAYMENT_LIST_DIAMOND];
        }
    }
    public List<ApiData.PaymentListCoin> ListPaymentCoin
    {
        get
        {
            return (List<ApiData.PaymentListCoin>)m_DataSource[UserDataType.PAYMENT_LIST_COIN];
        }
    }
    public List<ApiData.PaymentListHeart> ListPaymentHeart
    {
        get
        {
            return (List<ApiData.PaymentListHeart>)m_DataSource[UserDataType.PAYMENT_LIST_HEART];
        }
    }
    public int FriendSearchResultCount
    {
        get
        {
            // Parsing the string form accepts an int, a long or a numeric string: a stored 12L
            // becomes "12" and then 12. A missing key gives null, and ToString on it throws.
            return int.Parse(m_DataSource[UserDataType.FRIEND_SEARCH_RESULT_COUNT].ToString());
        }
    }
    public List<ApiData.FriendSearchResult> FollowerAndFriendList
    {
        get
        {
            // A null or missing list becomes a fresh empty list on each call. It is not stored, so
            // items added to it are not kept.
            var folower_friend_list = (List<ApiData.FriendSearchResult>)m_DataSource[UserDataType.FOLLOWER_AND_FRIEND_LIST];
            if (folower_friend_list == null)
            {
                return new List<ApiData.FriendSearchResult>();
            }
            else
            {
                return folower_friend_list;
            }
        }
    }
    public List<ApiData.FriendSearchResult> FriendSearchResult
    {
        get
        {
            // Unlike FollowerAndFriendList, null is passed straight through to the caller.
            var friend_search_result = (List<ApiData.FriendSearchResult>)m_DataSource[UserDataType.FRIEND_SEARCH_RESULT];
            if (friend_search_result == null)
            {
                return null;
            }
            else
            {
                return friend_search_result;
            }
        }
    }
    public int FollowerCount
    {
        get
        {
            // Reads the follower count by reparsing the stored value's string form, like
            // FriendSearchResultCount.
            return int.Parse(m_DataSource[UserDataType.FOLLOWER_COUNT].ToString());
        }
    }
    public List<ApiData.FriendSearchResult> ListFollower
    {
        get
        {
            // The follower list has no empty-list fallback, so a missing key yields null.
            return (List<ApiData.FriendSearchResult>)m_DataSource[UserDataType.FOLLOWER_LIST];
        }
    }
    public List<ApiData.RankingFriend> RankingFriend
    {
        get
        {
            return (List<ApiData.RankingFriend>)m_DataSource[UserDataType.RANKING_FRIEND];
        }
    }

    public List<ApiData.RankingFriend> HighScoreRanking
    {
        get
        {
            var rankingHighScore = (List<ApiData.RankingFriend>)m_DataSource[UserDataType.RANKING_HIGHSCORE];
            return rankingHighScore;
        }
    }

    public ApiData.RankingFriend MyHighScoreRanking
    {
        get
        {
            // A single ranking entry for the user, stored separately from the high-score list.
            return (ApiData.RankingFriend)m_DataSource[UserDataType.RANKING_HIGHSCORE_MY];
        }
    }

    public List<ApiData.RankingFriend> EventRanking
    {
        get
        {
            return (List<ApiData.RankingFriend>)m_DataSource[UserDataType.RANKING_EVENT];
        }
    }

    public List<ApiData.MyEventRanks> MyEventRanks
    {
        get
        {
            return (List<ApiData.MyEventRanks>)m_DataSource[UserDataType.MY_EVENT_RANKS];
        }
    }

    public List<ApiData.AdventInfo> AdventInfoList
    {
        get
        {
            // An absent key and a stored null both give null, so callers such as Dispatcher need
            // only a null check.
            if (!m_DataSource.Contains(UserDataType.ADVENT_INFO))
            {
                return null;
            }
            if (m_DataSource[UserDataType.ADVENT_INFO] == null)
            {
                return null;
            }
            return (List<ApiData.AdventInfo>)m_DataSource[UserDataType.ADVENT_INFO];
        }
    }
    public int UserMessageCount
    {
        get
        {
            // The value under USER_MESSAGE is read as a count by parsing its string form.
            return int.Parse(m_DataSource[UserDataType.USER_MESSAGE].ToString());
        }
    }

    public List<ApiData.ItemList> UserItem
    {
        set
        {
            // Writes into the shared dictionary, adding the ITEM_LIST key if it is absent.
            this.m_DataSource[UserDataType.ITEM_LIST] = value;
        }
        get
        {
            return (List<ApiData.ItemList>)m_DataSource[UserDataType.ITEM_LIST];
        }
    }

    public ApiData.ResultUseExpItem DataResultUseExpItem
    {
        get
        {
            // Cast straight from USE_EXP_ITEM, so an absent key gives null.
            return (ApiData.ResultUseExpItem)m_DataSource[UserDataType.USE_EXP_ITEM];
        }
    }

    public List<ApiData.GachaHistory> ListGachaHistory
    {
        get
        {
            return (List<ApiData.GachaHistory>)m_DataSource[UserDataType.GASHA_HISTORY];
        }
    }
    public List<ApiData.PaymentHistory> ListPaymentHistory
    {
        get
        {
            return (List<ApiData.PaymentHistory>)m_DataSource[UserDataType.PAYMENT_HISTORY];
        }
    }

    public ApiData.EventBingoInfo ListEventBingoInfo
    {
        get
        {

            // Returns a single EventBingoInfo object cast from the dictionary.
            return (ApiData.EventBingoInfo)m_DataSource[UserDataType.EVENT_BINGO_INFO];
        }
    }

    public ApiData.EventBingoReward ListEventBingoReward
    {
        get
        {

            return (ApiData.EventBingoReward)m_DataSource[UserDataType.EVENT_BINGO_REWARD];
        }
    }



    /// <summary>
    /// These auto-properties keep their own state and are never read from or written to
    /// m_DataSource.
    /// </summary>
    public int GachaGroupId { get; set; }

    public string DateTimeFromServer { get; set; }

    public int SeasonDecoration { get; set; }

    public ApiData.UserNews NewsData
    {
        get
        {
            // Returns null when NEWS is absent.
            if (m_DataSource.Contains(UserDataType.NEWS))
            {
                return (ApiData.UserNews)m_DataSource[UserDataType.NEWS];
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Puzzle state is assigned directly by callers, and Enemies feeds CalculateTargetScore.
    /// </summary>
    public ApiData.PuzzleUserData PuzzleUser { get; set; }
    public List<ApiData.EnemyData> Enemies { get; set; }
    public ApiData.PuzzleUserCharacter PuzzleCharacter { get; set; }
    /// <summary>
    /// CachedPuzzleChara is a separate slot from PuzzleCharacter, and nothing here copies one into
    /// the other.
    /// </summary>
    public ApiData.PuzzleUserCharacter CachedPuzzleChara { get; set; }
    public List<ApiData.PuzzleChest> ChestData { get; set; }
    public ApiData.PuzzleResultData ResultData { get; set; }
    public ApiData.PuzzleChestReward PuzzleEventReward { get; set; }
    public ApiData.PuzzleAdventGift AdventGift { get; set; }
    public ApiData.PuzzleBingoClearInfo BingoClearInfo { get; set; }
    public int CalculateTargetScore
    {
        get
        {
            // Sums hp over non-null enemies, so hp 100, a null entry and hp 250 give 350. A null
            // list gives 0.
            var score = 0;
            if (Enemies == null) return 0;
            foreach (var enemy in Enemies)
            {
                if (enemy == null) continue;
                score += enemy.hp;
            }

            return score;
        }
    }

    public int TutorialSetp { get; set; }

    public GlobalVFXParam FrontVFXParam
    {
        get
        {
            // When the character id has no master entry, callers get a default GlobalVFXParam
            // rather than null.
            var globalVFXParam = new GlobalVFXParam();
            // FrontChara is read first, so CHARACTER_SET must be present or this throws.
            var data = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(FrontChara);
            if (data == null)
            {
                return globalVFXParam;
            }
            globalVFXParam.ControlId = data.control_id;
            // Rarity values below 2 map to BELOW_SR, every value from 2 up maps to SR.
            globalVFXParam.Rarity = (data.rarity < 2 ? VOICE_RARITY.BELOW_SR : VOICE_RARITY.SR);
            return globalVFXParam;
        }
    }

    public GlobalVFXParam BottomVFXParam
    {
        get
        {
            var globalVFXParam = new GlobalVFXParam();
            var data = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(BottomChara);
            if (data == null)
            {
                return globalVFXParam;
            }
            globalVFXParam.ControlId = data.control_id;
            // Same rarity mapping as FrontVFXParam: rarity 1 gives BELOW_SR and rarity 3 gives SR.
            globalVFXParam.Rarity = (data.rarity < 2 ? VOICE_RARITY.BELOW_SR : VOICE_RARITY.SR);
            return globalVFXParam;
        }
    }

    public GlobalVFXParam TopVFXParam
    {
        get
        {
            var globalVFXParam = new GlobalVFXParam();
            // Top-slot counterpart of BottomVFXParam, keyed by TopChara.
            var data = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(TopChara);
            if (data == null)
            {
                return globalVFXParam;
            }
            globalVFXParam.ControlId = data.control_id;
            globalVFXParam.Rarity = (data.rarity < 2 ? VOICE_RARITY.BELOW_SR : VOICE_RARITY.SR);
            return globalVFXParam;
        }
    }

    public List<ApiData.TrainingRelationList> MasterAndRookieList
    {
        get
        {
            // The training lists return null when their key is absent, using the Contains check.
            if (m_DataSource.Contains(UserDataType.TRAINING_RELATION_LIST))
            {
                return (List<ApiData.TrainingRelationList>)m_DataSource[UserDataType.TRAINING_RELATION_LIST];
            }
            else
            {
                return null;
            }
        }
    }

    public List<ApiData.TrainingAchivement> TrainingAchivementList
    {
        get
        {
            if (m_DataSource.Contains(UserDataType.TRAINING_ACHIVEMENT))
            {
                return (List<ApiData.TrainingAchivement>)m_DataSource[UserDataType.TRAINING_ACHIVEMENT];
            }
            else
            {
                return null;
            }
        }
    }

    public List<ApiData.TrainingRelationList> TrainingRequestList
    {
        get
        {
            // Shares the TrainingRelationList type with MasterAndRookieList but is stored under
            // its own key.
            if (m_DataSource.Contains(UserDataType.TRAINING_REQUEST_LIST))
            {
                return (List<ApiData.TrainingRelationList>)m_DataSource[UserDataType.TRAINING_REQUEST_LIST];
            }
            else
            {
                return null;
            }
        }
    }

    public List<ApiData.TrainingReward> TrainingRewardList
    {
        get
        {

            if (m_DataSource.Contains(UserDataType.TRAINING_REWARD))
            {
                return (List<ApiData.TrainingReward>)m_DataSource[UserDataType.TRAINING_REWARD];
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Plain settings state, not stored in the dictionary.
    /// </summary>
    public int AssetCacheSizeLimit { get; set; }

    public bool TrainingNotice { get; set; }
}
