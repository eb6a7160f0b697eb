/// <summary>
/// 報酬の種類 (obj_kind). The value is also the name of the icon's child in the reward effects.
/// </summary>
public enum ItemIcon
{
	KIND_COIN = 100,
	KIND_HEART = 110,
	KIND_DIAMOND = 120,
	KIND_CHARACTER = 130,
	KIND_EVENT_POINT = 140,
	KIND_ITEM = 150
}
