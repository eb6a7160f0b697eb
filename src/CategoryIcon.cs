/// <summary>
/// プレゼントの種別 (PresentData.kind)。リスト左端のカテゴリーアイコンを決める
/// </summary>
public enum CategoryIcon
{
	TYPE_SYSTEM = 1,
	TYPE_USER = 2,
	TYPE_REWARD = 3
}
