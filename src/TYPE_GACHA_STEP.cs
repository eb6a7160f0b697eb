/// <summary>
/// Step kinds: NOMAL is zero, then the values jump to LOOP 11 and UP_LEAVE 12.
/// </summary>
public enum TYPE_GACHA_STEP
{
	NOMAL = 0,
	LOOP = 11,
	UP_LEAVE = 12
}
