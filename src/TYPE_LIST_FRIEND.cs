/// <summary>
/// FOLLOWER is implicitly 1, and SEARCH_FRIEND is the default value.
/// </summary>
public enum TYPE_LIST_FRIEND
{
	SEARCH_FRIEND = 0,
	FOLLOWER
}
