/// <summary>
/// ゲーム全体の定数
/// </summary>
public class GameConstData
{
	/// <summary>
	/// 強敵のクリア条件の種類（EnemyList.target_type）。0 は設定なし
	/// </summary>
	public enum BOSS_TARGET_TYPE
	{
		Card = 1,
		Score = 2,
		Skill = 3,
		Combo = 4,
	}
}
