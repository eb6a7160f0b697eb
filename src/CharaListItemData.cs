/// <summary>
/// キャラ一覧 (EndlessList) の1件分のデータ。ユーザーキャラクターを包む
/// </summary>
public class CharaListItemData : EndlessListItemData
{
	public ApiData.UserCharacter CharaData;
}
