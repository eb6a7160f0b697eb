/// <summary>
/// A single sale type valued one, so the default zero matches no member.
/// </summary>
public enum TYPE_SALE {
	SALE = 1
}
