/// <summary>
/// レスポンスの種類
/// </summary>
public enum HTTP_PACKET_RESOURCE
{
	TEXT,
	BINARY,
	ASSETBUNDLE
}
