/// <summary>
/// 汎用アバターの大きさ。値は CommonAvatarLoader の倍率表の添字
/// </summary>
public enum AVATAR_SIZE
{
	SMALL = 0,
	MEDIUM = 1,
	LARGE = 2,
}
