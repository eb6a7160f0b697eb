/// <summary>
/// PopupCommon の "type" の値。OK は OK ボタンだけのお知らせ (PopupCommon の ALERT)
/// </summary>
public enum TYPE
{
	OK = 0
}
