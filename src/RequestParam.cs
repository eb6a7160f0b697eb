using UnityEngine;

/// <summary>
/// PostするデータのDictionaryを返すテンプレ
/// </summary>
public abstract class RequestParam : Base.Object
{
	/// <summary>
	/// NetWorkManagerで使うDictionaryの形のデータを吐く
	/// </summary>
	/// <returns>Dictionaryの形をobject型にしたもの</returns>
	public abstract object Pack();
}
