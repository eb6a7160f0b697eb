/// <summary>
/// 読み込み完了時のコールバック
/// </summary>
public delegate void OnLoadCompleted();
