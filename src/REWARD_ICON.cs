/// <summary>
/// 報酬ウィジェット (RewardWidget) のアイコンの種類。値が m_RewardSprites の添字になる
/// </summary>
public enum REWARD_ICON
{
	COIN,
	HEART,
	DIAMOND,
	EVENT,
}
