/// <summary>
/// FOLLOWER is implicitly 1, and SEARCH is the default value.
/// </summary>
public enum TYPE_LIST_FRIEND
{
	SEARCH = 0,
	FOLLOWER
}
