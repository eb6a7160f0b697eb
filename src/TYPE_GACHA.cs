/// <summary>
/// Gacha types with spaced values 1, 10, 20 and 30, and no member for zero.
/// </summary>
public enum TYPE_GACHA
{
	TUTORIAL = 1,
	LOW = 10,
	HIGH = 20,
	EVENT = 30
}
