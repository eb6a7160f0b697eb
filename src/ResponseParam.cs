/// <summary>
/// 解析クラステンプレ
/// </summary>
public abstract class ResponseParam : Base.Object
{
	/// <summary>
	/// Json解析メソッド
	/// </summary>
	/// <param name="json">サーバから返ってきたJSON文字列</param>
	public abstract void Unpack( string json );
}
