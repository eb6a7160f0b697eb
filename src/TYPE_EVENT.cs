/// <summary>
/// Event types start at one, so BATTLE is 1 and BINGO is 3.
/// </summary>
public enum TYPE_EVENT {
	BATTLE = 1,
	TREASURE,
	BINGO
}
