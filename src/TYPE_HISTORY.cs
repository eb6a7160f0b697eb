/// <summary>
/// Two history kinds: GACHA is zero and default, PAYMENT is one.
/// </summary>
public enum TYPE_HISTORY
{
	GACHA,
	PAYMENT
}
