/// <summary>
/// 通信終了時のコールバック
/// </summary>
public delegate void OnHTTPRequestEvent(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet);
