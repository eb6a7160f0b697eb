/// <summary>
/// 音声チャンネルの状態。AudioManager.Update が毎フレーム次の状態へ進める
/// </summary>
public enum AUDIOCHANNELSTATE
{
	EMPTY = 0,	// 空き (新しいチャンネルはこれ)
	START,		// 再生要求
	PLAYING,	// 再生中
	PAUSE,		// 一時停止要求
	WAIT,		// 一時停止中
	STOP,		// 停止要求
}
