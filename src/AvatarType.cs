/// <summary>
/// アバターの種類。COMMON は汎用ローダーで読んだもので、サイズ指定が効く
/// </summary>
public enum AvatarType
{
	PLAYER,
	ENEMY,
	COMMON,
	/// <summary>
	/// 合成画面用。左右反転しない
	/// </summary>
	COMPOSE,
}
