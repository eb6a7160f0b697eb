/// <summary>
/// ポップアップの基底。UIManager.ShowPopup で開き、Hide で閉じる
/// 閉じ終わって破棄される時に UIManager の登録から外れる
/// </summary>
public class UIPopup : UIBase
{
	/// <summary>
	/// 背面に黒シートを敷くかどうか
	/// </summary>
	public bool UseBlackSheet = true;

	/// <summary>
	/// UIManager のポップアップ順リストでの位置 (ShowPopup が入れる)
	/// </summary>
	public int Order { get; set; }

	protected override void OnInitialized()
	{
	}

	protected override void OnFinal()
	{
		// UIManager からのポップアップ閉じ (HideAllPopup) の後でも、ここで参照を外す
		UIManager.RemovePopupReference(m_Name, Order);
		base.OnFinal();
	}
}
