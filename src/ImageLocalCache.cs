/*
 * Reads and writes image files under Application.persistentDataPath, addressed by a relative path.
 * LoadImage returns null when the file is absent or an exception occurs. SaveImage replaces any
 * existing file, creates the folder, and writes PNG bytes before returning a texture. Errors are
 * logged rather than thrown.
 */
using System;
using System.IO;
using UnityEngine;

public class ImageLocalCache : MonoBehaviour {

	/// <summary>
	/// An encoded PNG at or below this many bytes is treated as a transparent image and is not
	/// written.
	/// </summary>
	private const int	unityImageMinLength = 122;		//	unity では、透明画像を保存すると、この長さ以下になるの、一応対応

	public static Texture2D LoadImage(string filePath)
	{
		try
		{
			string fullPath = GetFullPath(filePath);

			if( !File.Exists(fullPath) ) {
				Log("LoadImage : " + fullPath + " file not exists ...");
				return null;
			}

			byte[] readBinary = File.ReadAllBytes(fullPath);
			Texture2D texture = new Texture2D(1, 1);
			// LoadImage resizes the 1x1 placeholder to the decoded image's size.
			texture.LoadImage(readBinary);

			Log("LoadImage : " + fullPath + " load success !!");
			return	texture;
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);
			return	null;
		}
	}

	public static Texture2D SaveImage(Texture2D tex , string filePath)
	{
		try
		{
			string fullPath = GetFullPath(filePath);
			// The old file is deleted before the size check, so a tiny image leaves no file at
			// that path.
			if( File.Exists(fullPath) ) {
				Log("SaveImage : " + fullPath + " delete old file");
				File.Delete(fullPath);
			}
			CheckFolder(fullPath);
			
			byte[]	pngData = tex.EncodeToPNG();
			// With 122 bytes or fewer, a new 1x1 fully transparent black texture is returned in
			// place of tex.
			if( pngData.Length <= unityImageMinLength ) {
				//	保存したら画像消えるのデータで、作り替える

				tex	=	null;
				tex	=	new Texture2D(1,1);

				Color	c = Color.black;
				c.a		= 0;

				tex.SetPixel(0, 0, c);
				tex.Apply();
				
				return tex;
			}
			else {
				File.WriteAllBytes(fullPath, pngData);
				Log("SaveImage : " + fullPath + " save success !!");
				return tex;
			}

		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);
			// On failure the texture passed in is returned, so the caller still gets an image.
			return	tex;
		}
	}

	private static void CheckFolder(string fullpath) {
		string directoryPath = Path.GetDirectoryName(fullpath);
		if( Directory.Exists(directoryPath) == false ) {
			Log("CheckFolder create folder  : " + directoryPath);
			Directory.CreateDirectory(directoryPath);
		}
	}

	/// <summary>
	/// For example, "icons/a.png" becomes persistentDataPath + "/icons/a.png".
	/// </summary>
	private static	string	GetFullPath(string filePath) {
		return	Application.persistentDataPath + "/" + filePath;
	}

	private static void Log(string str) {
		Debug.Log("###>>>ImageLocalCache =>" + str);
	}

	public static void	DeleteDataFolder(string folder) {
		try {
			if(Directory.Exists(Application.persistentDataPath + "/" + folder))
			{
				// The true argument deletes the folder together with everything inside it.
				Directory.Delete(Application.persistentDataPath+ "/" + folder, true);
			}
		}catch (Exception e)
		{
			Debug.LogError(e.Message);
		}
	}
}
