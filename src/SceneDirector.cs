/*
 * Maps the Scenes enum to scene names by position in SCENE_NAMES and loads a scene through Unity's
 * SceneManager once UIManager's transition callback fires. Create must be called before instance
 * is used.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// シーン遷移を取りまとめる
/// </summary>
public class SceneDirector
{
	/// <summary>
	/// Scenesの順に並べたシーン名
	/// </summary>
	private static readonly string[] SCENE_NAMES =
	{
		"Splash",
		"Start",
		"Main",
		"PuzzleGame",
		"Result",
		"Gacha",
		"GachaEffect",
		"GachaResult",
		"PresentBoxList",
		"MissionList",
		"Event",
		"Ranking",
		"PartySelect",
		"Friend",
		"Training"
	};

	public static SceneDirector instance { get; private set; }

	/// <summary>
	/// 今のシーン（読み込まれているシーン）
	/// </summary>
	public Scenes NowScene
	{
		get
		{
			int index = Array.IndexOf( SCENE_NAMES, SceneManager.GetActiveScene().name );
			// A loaded scene that is not in the list reads as SPLASH.
			return index < 0 ? Scenes.SPLASH : (Scenes)index;
		}
	}

	/// <summary>
	/// ひとつ前のシーン
	/// </summary>
	public Scenes PrevScene { get; private set; }

	public static void Create()
	{
		instance = new SceneDirector();
	}

	/// <summary>
	/// シーン遷移
	/// 切り替え演出が終わったらonChangeを呼んでからシーンを読み込む
	/// </summary>
	public void NextScene( Scenes next, NoParameterDel onChange = null )
	{
		UIManager.OnSceneChange( next, () =>
		{
			if( onChange != null )
			{
				onChange();
			}
			// PrevScene is read before LoadScene is called, while NowScene still names the
			// outgoing scene.
			PrevScene = NowScene;
			// The enum's order must match SCENE_NAMES, because the enum value indexes the array.
			SceneManager.LoadScene( SCENE_NAMES[(int)next] );
		});
	}

	/// <summary>
	/// チュートリアル中のパズルへの遷移
	/// </summary>
	public void NextScene_TutorialGoToPuzzle()
	{
		NextScene( Scenes.PUZZLEGAME );
	}

	public bool IsSameScene( Scenes scene )
	{
		return NowScene == scene;
	}

	/// <summary>
	/// 全画面でWebページを開く
	/// </summary>
	public void ShowFullScreenWebView( string url )
	{
		Application.OpenURL( url );
	}
}
