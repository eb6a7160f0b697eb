/// <summary>
/// 強敵の威圧の種類。値は PopupIntimidation のルール表示の添字
/// </summary>
public enum IntimidationType
{
	/// <summary>スキルチャージ量アップ（プレイヤー側のチャージが減る）</summary>
	CHARGE_UP,
	/// <summary>制限時間減少</summary>
	TIME_LOSS,
}
