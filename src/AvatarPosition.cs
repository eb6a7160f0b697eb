/// <summary>
/// パズル中のプレイヤーの位置. Same order as the party skill list: front, bottom, top.
/// </summary>
public enum AvatarPosition
{
	FRONT = 0,
	BOTTOM = 1,
	TOP = 2
}
