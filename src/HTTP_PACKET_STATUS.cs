/// <summary>
/// パケットの状態
/// </summary>
public enum HTTP_PACKET_STATUS
{
	CREATE,
	REQUEST,
	SUCCEEDED,
	ERROR,
	TIMEOUT,
	RETRY,
	CANCEL,
	FORCE_CANCEL
}
