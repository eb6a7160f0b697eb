/// <summary>
/// 音声チャンネルの種類。種類ごとに全体音量が分かれる
/// </summary>
public enum AUDIOCHANNELTYPE
{
	STREAM,		// BGM
	EFFECT,		// 効果音
	VOICE,		// ボイス
}
