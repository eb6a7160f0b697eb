/*
 * Adapts a FriendSearchResult into list data, exposing its user_id as the list ID.
 */
using ApiData;

public class FriendListItemData : EndlessListItemData
{
    public FriendSearchResult FriendSearchResult;

    public FriendListItemData(FriendSearchResult rf)
    {
        this.FriendSearchResult = rf;
    }

    public int ID { get { return FriendSearchResult.user_id; } }
    public string Name { get { return FriendSearchResult.name; } }
    public override int GetID()
    {
        return ID;
    }
}
