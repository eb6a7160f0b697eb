/// <summary>
/// アバタービューが通知するイベントの種類
/// </summary>
public enum AvatarEventType
{
	PAUSE,
	RESUME,
	ANIMATION_CHANGE,
	ANIMATION_DONE,
}

/// <summary>
/// アバタービューのイベント通知。sender は通知したビュー
/// </summary>
public delegate void AvatarEvent(object sender, AvatarEventType type, object arg = null);
