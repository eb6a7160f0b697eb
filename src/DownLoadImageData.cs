/*
 * Holds the state of one image fetch: a relative path, an optional cache time, a finished flag and
 * the resulting texture. The expected order is initialize, optionally enableCash, then
 * startDownLoad, which drops any earlier texture, and finally endDownLoad, which stores the
 * result.
 */
using UnityEngine;
using System;

public class DownLoadImageData
{
	public string DirectName { get; private set; }
	public string FileName { get; private set; }

	public bool	  IsFinish { get ; private set; }
	public bool	  IsCash { get ; private set; }

	/// <summary>
	/// With DirectName empty, FileName "a.png" gives "a.png"; with DirectName "icons" it gives
	/// "icons/a.png".
	/// </summary>
	public  string FilePath { 
		get {
			if( String.IsNullOrEmpty( DirectName ) ) {
				return FileName;
			}
			return DirectName + "/" + FileName;
		}
	}
	
	private DateTime lastUpdateTime;
	public DateTime LastUpdateTime { 
		get {
			return lastUpdateTime;
		}
		private set {
			lastUpdateTime = value;
		}
	}
	
	private Texture2D imageTexture;
	public	Texture2D	ImageTexture {
		get {
			return imageTexture;
		}
		private set {
			imageTexture = value;
		}
	}

	public DownLoadImageData () {
	}

	public void	initialize( string fName , string dName ) {
		FileName	=	fName;
		DirectName	=	dName;
		IsCash		=	false;
		IsFinish	=	false;
	}

	public void enableCash(DateTime updateTime) {
		lastUpdateTime	=	updateTime;
		IsCash	= true;
	} 

	public	void	startDownLoad() {
		clear ();
	}

	/// <summary>
	/// tex may be null and IsFinish still becomes true, so readers check ImageTexture as well.
	/// </summary>
	public void endDownLoad(Texture2D tex) {
		imageTexture	=	tex;
		IsFinish		=	true;
	}

	/// <summary>
	/// The rect spans the whole texture and the pivot Vector2.zero is its bottom-left corner.
	/// </summary>
	public	Sprite	convertSprite() {
		if( imageTexture != null ) {
			return Sprite.Create(imageTexture , new Rect(0,0,imageTexture.width,imageTexture.height) , Vector2.zero);
		}
		return null;
	}

	public void	clear() {
		imageTexture	=	null;
		IsFinish		=	false;
	}
}
