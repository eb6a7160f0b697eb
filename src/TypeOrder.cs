/// <summary>
/// Two order values: LOW is zero and default, HIGH is one.
/// </summary>
public enum TypeOrder
{
	LOW,
	HIGH
}
