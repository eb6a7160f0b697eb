namespace MasterData
{
	/// <summary>
	/// キャラのレアリティ (CharacterMaster.rarity). 0 = N, 1 = R; 2 and above count as SR.
	/// </summary>
	public static class Rarity
	{
		public const int N = 0;
		public const int RARE = 1;
	}
}
