/// <summary>
/// Power-up item kinds from one: UP_EXP is 1 and UP_SKILL is 2.
/// </summary>
public enum TYPE_ITEM_POWER_UP
{
	UP_EXP = 1,
	UP_SKILL
}
