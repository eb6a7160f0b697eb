/// <summary>
/// Values run 0 to 2 explicitly, so the default value is FRIEND_LIST.
/// </summary>
public enum TRAINING_OFFER_LIST {
	/// <summary>
	/// フレンドリスト
	/// </summary>
	FRIEND_LIST = 0,

	/// <summary>
	/// 送信済みリクエスト
	/// </summary>
	SENDED_LIST = 1,

	/// <summary>
	/// 受信済みリクエスト
	/// </summary>
	RECPTION_LIST = 2,
}
