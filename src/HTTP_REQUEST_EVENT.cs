/// <summary>
/// 通信終了時にコールバックへ渡す結果
/// </summary>
public enum HTTP_REQUEST_EVENT
{
	COMPLETE,
	FAILURE
}
