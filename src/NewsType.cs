/// <summary>
/// お知らせの種類（News.typeの値）
/// </summary>
public enum NewsType
{
	/// <summary>
	/// 強制表示
	/// </summary>
	FORCE = 1
}
