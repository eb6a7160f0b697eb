/// <summary>
/// キャラのレアリティ (CharacterMaster.rarity)。SR 未満の 0, 1 は名前で呼ばれない
/// </summary>
public enum RARITY
{
	SR = 2
}
