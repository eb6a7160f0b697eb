/// <summary>
/// bool引数のコールバック
/// </summary>
public delegate void BoolParameterDel(bool result);
