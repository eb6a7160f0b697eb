/// <summary>
/// モーションの種類。数値がクリップ名 "&lt;type&gt;_&lt;style&gt;" の前半になる
/// </summary>
public enum MotionType
{
	IDLE,
	ATTACK,
	DAMAGE,
	LOSE,
	SKILL,
}
