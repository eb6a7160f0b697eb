using System.Collections.Generic;

/// <summary>
/// 画面に置く部品の基底。開閉は UIBase と同じ
/// </summary>
public class UIWidget : UIBase
{
	/// <summary>
	/// 閉じた時のコールバック無しで初期化する
	/// </summary>
	public void Init(Dictionary<string, object> _Data)
	{
		Init(_Data, null);
	}

	protected override void OnInitialized()
	{
	}
}
