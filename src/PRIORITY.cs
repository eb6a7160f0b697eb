/// <summary>
/// 効果音の再生優先度 (AudioSource.priority: 0 が最優先、通常の効果音は 128)
/// </summary>
public enum PRIORITY
{
	/// <summary>ログインボーナスや報酬獲得など、他の音に消されたくない特別な音</summary>
	ON_SPECIALSOUND = 0,
}
