namespace MasterData
{
	/// <summary>
	/// キャラの種別 (CharacterMaster.type). GC_CHARA is the front character, shown as an avatar; the
	/// other type (2) is the support character, shown by its thumbnail.
	/// </summary>
	public static class CharType
	{
		public const int GC_CHARA = 1;
	}
}
