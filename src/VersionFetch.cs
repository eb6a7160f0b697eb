/*
 * Returns the app version string that Unity's Application.version reports.
 */
using UnityEngine;

/// <summary>
/// アプリのバージョン取得
/// </summary>
public class VersionFetch
{
	public static string ApplicationVersion
	{
		get { return Application.version; }
	}
}
