/// <summary>
/// PopupCommon の "type" の値
/// </summary>
public static class CommonPopup
{
	public enum TYPE
	{
		// はい / いいえ (PopupCommon の確認)
		YESNO = 1
	}
}
