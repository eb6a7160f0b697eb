/// <summary>
/// ミッション一覧 (EndlessList) の1件分のデータ。サーバのミッション情報を包む
/// </summary>
public class MissionListItemData : EndlessListItemData
{
	public ApiData.MissionInfo MissionInfo;

	/// <summary>
	/// クリア済みか。2, 3 はホームのミッション数に数えない状態
	/// </summary>
	public bool IsClear { get { return MissionInfo.state == 2 || MissionInfo.state == 3; } }
}
