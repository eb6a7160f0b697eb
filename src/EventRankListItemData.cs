/*
 * Adapts a RankingFriend API record into list data, reading ID, name, rank, score and front
 * character straight through, and can convert it into a FriendSearchResult for friend screens.
 */
using ApiData;
public class EventRankListItemData : EndlessListItemData
{
    public RankingFriend RankingFriend;

    public EventRankListItemData(RankingFriend rf)
    {
        this.RankingFriend = rf;
    }

    public int ID { get { return RankingFriend.user_id; } }
    public string Name { get { return RankingFriend.name; } }
    public int Ranking { get { return RankingFriend.rank; } }
    public int EventCoin { get { return RankingFriend.score; } }
    public int FrontCharaID { get { return RankingFriend.front_chara_id; } }
    /// <summary>
    /// Any front_evolution value above zero counts as evolved.
    /// </summary>
    public bool IsFrontEvolution { get { return RankingFriend.front_evolution > 0; } }
    public override int GetID()
    {
        return ID;
    }

    public FriendSearchResult ToFriendSearchResult()
    {
        // Only these five fields are copied from the ranking entry.
        return new FriendSearchResult { name = this.RankingFriend.name, high_score = this.RankingFriend.score, front_chara_id = this.RankingFriend.front_chara_id, evolution = this.RankingFriend.front_evolution, user_id = this.RankingFriend.user_id };
    }
}
