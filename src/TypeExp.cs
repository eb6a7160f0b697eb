/// <summary>
/// Four experience kinds, numbered implicitly zero to three, with USER first.
/// </summary>
public enum TypeExp
{
	USER,
	FRONT,
	SUPPORT,
	SKILL
}
