/*
 * Copies text by creating an Android Java object of the named class and calling its setCopyText
 * with the string.
 */
using UnityEngine;

public class Clipboard {
	private const string ANDROID_BUNDLE = "com.bririrel.copy.copylibrary.AndroidNativeCopy";


	public static void Copy(string text)
	{
		AndroidJavaObject Paster = new AndroidJavaObject(ANDROID_BUNDLE);
		Paster.Call("setCopyText", text);
	}
}
