using UnityEngine;

/// <summary>
/// UI オブジェクトの親子付けと表示順の共通処理（GameObject の拡張メソッドとしても呼べる）。
/// </summary>
public static class UIUtil
{
	/// <summary>
	/// child を parent の子にし、位置を (x, y, z)、回転なし、等倍にそろえる。child を返す
	/// </summary>
	public static GameObject AddChild(this GameObject parent, GameObject child, float x = 0f, float y = 0f, float z = 0f)
	{
		child.transform.SetParent(parent.transform, false);
		child.transform.localPosition = new Vector3(x, y, z);
		child.transform.localRotation = Quaternion.identity;
		child.transform.localScale = Vector3.one;
		return child;
	}

	/// <summary>
	/// AddChild の後、兄弟の先頭(一番奥)に置く
	/// </summary>
	public static GameObject AddChildToFirst(this GameObject parent, GameObject child)
	{
		AddChild(parent, child);
		child.transform.SetAsFirstSibling();
		return child;
	}

	/// <summary>
	/// child を parent の子にするだけで位置などは戻さない（worldPositionStays なら見た目の位置を保つ）
	/// </summary>
	public static GameObject AddChildNoDeltaReset(this GameObject parent, GameObject child, bool worldPositionStays = false)
	{
		child.transform.SetParent(parent.transform, worldPositionStays);
		return child;
	}

	/// <summary>
	/// 親の中での位置・回転・拡大率を初期値に戻す
	/// </summary>
	public static void Normalize(this GameObject go)
	{
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// 兄弟の最後(一番手前)に描く
	/// </summary>
	public static void Foremost(this GameObject go)
	{
		go.transform.SetAsLastSibling();
	}

	/// <summary>
	/// 兄弟の先頭(一番奥)に描く
	/// </summary>
	public static void Backmost(this GameObject go)
	{
		go.transform.SetAsFirstSibling();
	}
}
