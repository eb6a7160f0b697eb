using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ImageDownLoader : MonoBehaviour {

	public static readonly string PathURL =
		#if UNITY_EDITOR
		"file://" + Application.dataPath + "/StreamingAssets/";   // #1 Project view ではこっちでダウンロードしたい場合。
		#elif UNITY_ANDROID
		"jar:file://" + Application.dataPath + "!/assets/";     // #2 Android
		#elif UNITY_IPHONE
		"file://" + Application.dataPath + "/Raw/";       // #3 iphone
		#else
		"file://" + Application.dataPath + "/StreamingAssets/";     //  #4 Others
		#endif

	private static GameObject thisObject = null;
	private static ImageDownLoader instance = null;

	private	List<DownLoadImageData>	loadList;

	private bool	fDownLoad;

	public static DownLoadImageData download( string fileName , string dirName ) {
		
		Debug.Log(" =====>>> ImageDownLoader download");

		if( thisObject == null )  {
			thisObject	= new GameObject ("ImageDownLoader");
			instance	= thisObject.AddComponent<ImageDownLoader> ();
		}

		DownLoadImageData	data = new DownLoadImageData ();
		data.initialize( fileName , dirName );

		instance.addDownloadData ( data );

		return	data;
	}

	public static DownLoadImageData download( string fileName , string dirName , System.DateTime lastUpdateTime ) {

		DownLoadImageData	data = download ( fileName , dirName );
		if( data != null ) {
			data.enableCash ( lastUpdateTime );
		}

		return	data;
	}

	// Use this for initialization
	void Awake () {
		Debug.Log(" =====>>> ImageDownLoader Awake");
		if( thisObject == null ) {
			thisObject	= this.gameObject;
			instance	= this;
		}

		if( thisObject != this.gameObject ) {
			Destroy( this.gameObject );
			return;
		}

		loadList	=	null;

		fDownLoad	=	false;
	}



	void Start() {
	}


	private void OnDestroy () {
		if( instance == this ) {
			instance	=	null;
			thisObject	=	null;
		}

		StopCoroutine ("OnDownLoad");
		fDownLoad	= false;

		if( loadList != null ) {

			for( var i = loadList.Count - 1 ; 0 <= i ; i-- ) {
				loadList[i].clear();
			}

			loadList.Clear();
			loadList	=	null;
		}

	}

	// Update is called once per frame
	void Update () {
		if( instance != this ) {
			return;
		}

		if( fDownLoad ) {
			return;
		}

		if( loadList == null ) {
			return;
		}

		if( loadList.Count <= 0 ) {
			Destroy( thisObject );
			instance	=	null;
			thisObject	=	null;

			return;
		}

		fDownLoad	=	true;
		StartCoroutine ("OnDownLoad", loadList[0]);

		loadList.RemoveAt (0);
	}

	private void addDownloadData( DownLoadImageData data ) {

		if( data == null ) {
			return;
		}

		if( loadList == null ) {
			loadList = new List<DownLoadImageData> ();
		}


		loadList.Add (data);
		data.startDownLoad();
	}

	IEnumerator OnDownLoad( DownLoadImageData data ) {

		if( data == null ) {
			yield break;
		}

		Debug.Log(" >>>> ImageDownLoader : OnDownLoad(" + data.FilePath + ")");

		Texture2D	tex = ImageLocalCache.LoadImage( data.FilePath );
		if( tex == null ) {
			HTTPPacket packet = HTTP.Request("https://dl.puzzle-assets.example/asset/"+data.FilePath, HTTP_PACKET_RESOURCE.BINARY);
			while( packet.isSucceeded == false && packet.isError == false ) {
				//  まだ完了していなかったので0.5秒待つ
				yield return new WaitForSeconds (0.5f);
			}
			if( packet.isError == false ) {
					tex		=	new Texture2D(1, 1);
					if( tex.LoadImage((byte[])packet.response) ) {
						tex		=	ImageLocalCache.SaveImage(tex , data.FilePath);
				}
			}
		}

		data.endDownLoad ( tex );

		tex		=	null;
		fDownLoad	= false;
	}


}
