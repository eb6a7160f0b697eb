/// <summary>
/// プレゼントの受取状態 (PresentData.status)。0 以外は受取済み
/// </summary>
public enum PrssentReceiveStatus
{
	HOLD = 0,
	RECEIVED = 1
}
