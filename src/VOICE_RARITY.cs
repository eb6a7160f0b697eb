/// <summary>
/// Voice rarity groups start at one, so zero matches no member.
/// </summary>
public enum VOICE_RARITY {
	/// <summary>SR以下のキャラ</summary>
	BELOW_SR  = 1,  
	/// <summary>SR以上のキャラ</summary>
	SR        = 2,
}
