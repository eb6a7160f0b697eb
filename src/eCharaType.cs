/// <summary>
/// キャラの種別 (CharacterMaster.type). TYPE_FRIEND is the front character (1), shown by its front
/// thumbnail.
/// </summary>
public enum eCharaType
{
	TYPE_FRIEND = 1
}
