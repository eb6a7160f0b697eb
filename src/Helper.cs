/*
 * Static helpers shared by screens. The child search checks a node's direct children before going
 * deeper. Popups open through UIManager by name, and the typed overloads use the class name as
 * that name. GetFromDic reads loosely typed params and falls back to a default value. Data files
 * live under Application.persistentDataPath, and the last two methods map positions between a
 * world camera and a UI canvas through screen coordinates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 画面共通の小さな処理：子オブジェクトの検索、ポップアップ表示、パラメータの取り出し、
/// 保存ファイル、UGUI とワールドの座標変換。
/// </summary>
public class Helper
{
	#region 子オブジェクト検索
	/// <summary>
	/// parent の下から名前の一致する子を探す（直下を先に見て、無ければ孫以下へ）。無ければ null
	/// </summary>
	public static GameObject FindChild(GameObject parent, string name)
	{
		Transform child = FindChildTransform(parent.transform, name);
		return (child == null) ? null : child.gameObject;
	}

	public static GameObject FindChild(Component parent, string name)
	{
		return FindChild(parent.gameObject, name);
	}

	/// <summary>
	/// 名前の一致する子の T コンポーネント。無ければ null
	/// </summary>
	public static T FindChild<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = FindChild(parent, name);
		return (child == null) ? null : child.GetComponent<T>();
	}

	public static T FindChild<T>(Component parent, string name) where T : Component
	{
		return FindChild<T>(parent.gameObject, name);
	}

	private static Transform FindChildTransform(Transform parent, string name)
	{
		// Transform.Find looks only at direct children (or a path containing "/"), so a match at
		// this level wins over any deeper one.
		Transform found = parent.Find(name);
		if (found != null)
		{
			return found;
		}
		// Children are searched depth-first in order. With two grandchildren both named X,
		// parent/A/X is returned before parent/B/X.
		foreach (Transform child in parent)
		{
			found = FindChildTransform(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// original を同じ親の下に複製して表示する（非表示の雛形から行を作る用）
	/// </summary>
	public static GameObject GetCopy(GameObject original)
	{
		// With worldPositionStays false, the copy keeps the original's local position and scale
		// under the same parent, and it is shown even if the template is hidden.
		GameObject copy = UnityEngine.Object.Instantiate(original, original.transform.parent, false);
		copy.SetActive(true);
		return copy;
	}
	#endregion

	#region 表示
	public static void SetAlpha(Graphic graphic, float alpha)
	{
		Color color = graphic.color;
		color.a = alpha;
		graphic.color = color;
	}

	/// <summary>
	/// 型名と同じ名前のポップアップを開く
	/// </summary>
	public static T ShowPopup<T>(Dictionary<string, object> param) where T : UIBase
	{
		return ShowPopup<T>(null, param);
	}

	/// <summary>
	/// 型名と同じ名前のポップアップを開き、閉じたら callback に結果(param)を渡す
	/// </summary>
	public static T ShowPopup<T>(Action<object> callback, Dictionary<string, object> param) where T : UIBase
	{
		// Returns null if the opened popup is not a T.
		return UIManager.ShowPopup(typeof(T).Name, param, callback) as T;
	}

	/// <summary>
	/// タイトルとメッセージだけの PopupCommon(OK のみ)を開き、閉じたら onClose を呼ぶ
	/// </summary>
	public static void ShowPopupCommon(string title, string message, Action onClose)
	{
		ShowMessagePopup("PopupCommon", title, message, onClose);
	}

	/// <summary>
	/// タイトルとメッセージの PopupText を開き、閉じたら onClose を呼ぶ
	/// </summary>
	public static void ShowPopupText(string title, string message, Action onClose)
	{
		ShowMessagePopup("PopupText", title, message, onClose);
	}

	private static void ShowMessagePopup(string popupName, string title, string message, Action onClose)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["title"] = title;
		data["message"] = message;
		// The popup's result is dropped, and onClose gets no arguments.
		UIManager.ShowPopup(popupName, data, delegate (object result)
		{
			if (onClose != null)
			{
				onClose();
			}
		});
	}
	#endregion

	#region パラメータ
	/// <summary>
	/// dic[key] を T で返す。キーが無い、null、T にできない値なら defaultValue
	/// （数値は T の数値型や列挙型に変換する）
	/// </summary>
	public static T GetFromDic<T>(Dictionary<string, object> dic, string key, T defaultValue = default(T))
	{
		object value;
		// A null dictionary, a missing key and a stored null all give defaultValue.
		if (dic == null || !dic.TryGetValue(key, out value) || value == null)
		{
			return defaultValue;
		}
		if (value is T)
		{
			return (T)value;
		}
		try
		{
			Type type = typeof(T);
			// Enum targets go through Enum.ToObject, so a boxed long 2 becomes enum value 2. Other
			// targets go through Convert.ChangeType, so "3" becomes int 3. A conversion that
			// throws for format, cast or overflow falls to defaultValue.
			return (T)(type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type));
		}
		catch (Exception)
		{
			return defaultValue;
		}
	}
	#endregion

	#region 保存ファイル (Application.persistentDataPath)
	public static void WriteDataFile(string text, string fileName)
	{
		File.WriteAllText(DataFilePath(fileName), text);
	}

	public static void DeleteDataFile(string fileName)
	{
		// File.Delete does not throw when the file is absent.
		File.Delete(DataFilePath(fileName));
	}

	/// <summary>
	/// 保存ファイルがあるか
	/// </summary>
	public static bool CheckSaveData(string fileName)
	{
		return File.Exists(DataFilePath(fileName));
	}

	private static string DataFilePath(string fileName)
	{
		// If fileName is an absolute path, Path.Combine returns it unchanged and
		// persistentDataPath is ignored.
		return Path.Combine(Application.persistentDataPath, fileName);
	}
	#endregion

	#region 座標変換
	/// <summary>
	/// camera に映るワールド座標を、canvas 上で同じ画面位置になる UGUI のワールド座標にする
	/// （worldCamera の無い Overlay のキャンバスでは画面座標そのもの）
	/// </summary>
	public static Vector3 WorldPositionToUGUIPosition(Camera camera, Canvas canvas, Vector3 worldPosition)
	{
		Vector3 screen = camera.WorldToScreenPoint(worldPosition);
		Camera uiCamera = canvas.worldCamera;
		if (uiCamera == null)
		{
			// On an overlay canvas, UI world units are screen pixels, so the screen point is used
			// with z set to 0.
			return new Vector3(screen.x, screen.y, 0f);
		}
		// The depth is the z distance from the UI camera to the canvas, so the point lands on the
		// canvas plane; a camera at z -10 and a canvas at z 0 give depth 10.
		screen.z = canvas.transform.position.z - uiCamera.transform.position.z;
		return uiCamera.ScreenToWorldPoint(screen);
	}

	/// <summary>
	/// uiCamera で見た UGUI の位置を、同じ画面位置に見える z = 0 平面のワールド座標にする
	/// </summary>
	public static Vector3 UGUIPositionToWorldPosition(Camera uiCamera, Vector3 uguiPosition)
	{
		Vector3 screen = uiCamera.WorldToScreenPoint(uguiPosition);
		// The depth puts the result on the z = 0 plane; a camera at z -10 gives depth 10.
		screen.z = -uiCamera.transform.position.z;
		return uiCamera.ScreenToWorldPoint(screen);
	}
	#endregion
}
