/// <summary>
/// BGM のストリームチャンネル番号 (AudioManager.PlayStream の channelIndex)
/// </summary>
public enum BGMChannel
{
	Over = 0,
}
