/// <summary>
/// アバターの向き。RIGHT で左右反転する
/// </summary>
public enum AvatarDirection
{
	LEFT,
	RIGHT,
}
