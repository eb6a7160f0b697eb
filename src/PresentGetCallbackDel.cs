using System.Collections.Generic;

/// <summary>
/// プレゼント受取後のコールバック。受取の成否とサーバが返した受取結果
/// </summary>
public delegate void PresentGetCallbackDel(bool isSuccess, List<ApiData.PresentReceive> prResult);
