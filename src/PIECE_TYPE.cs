/// <summary>
/// ピースの種類. 0 to 5 are the six colours (a character's attribution uses the same numbers);
/// the colour order follows the two-colour skills: red, cyan (white), yellow, blue, green, purple.
/// </summary>
public enum PIECE_TYPE
{
	NONE = -1,
	RED = 0,
	WHITE = 1,
	YELLOW = 2,
	BLUE = 3,
	GREEN = 4,
	PURPLE = 5,
	DEBUG = 6,
	PHYSICAL = 7,
	TREASURE = 8,
	BARRICADE = 9,
	COLOR = 10
}
