/*
 * Shows the settings menu. Each button passes an index, and OnButtonClick turns it into a handler
 * name ("On" plus the capitalised enum name) and runs that method through MonoBehaviour.Invoke.
 * Each handler opens another popup, a help web view or the title scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupSetting : UIPopup {
	private enum ButtonIndex {
		PROFILE,
		SOUND,
		HELP,
		TRANSACTION,
		TITLE,
		MANGAONE,
    };

	/// <summary>
	/// Its text is a format template in which {0} takes the app version and {1} the server version,
	/// and Init overwrites it with the result.
	/// </summary>
	[SerializeField]
	Text m_Version;

	public override void Init(System.Collections.Generic.Dictionary<string , object> _Data, System.Action<object> _CallBackOnDone)
	{
		base.Init(_Data, _CallBackOnDone);

		// バージョン情報
		m_Version.text = string.Format(m_Version.text , VersionFetch.ApplicationVersion , StaticMonoBehaviour<ResourceManager>.instance.SERVER_VERSION);
	}

	/// <summary>
	/// Order matters here: the index order must match the ButtonIndex order. Index 1 gives SOUND
	/// and so must resolve to OnSound, and an index outside 0–5 names no handler.
	/// </summary>
	public void OnButtonClick(int index ) {
		ButtonIndex buttonIndex = (ButtonIndex)index;
		string funcName = buttonIndex.ToString();
		funcName = MasterData.Utility.StartCapital(funcName);
		funcName = string.Format("On{0}",funcName);
		Invoke( funcName , 0.0f );
	}

	void OnProfile() {
		UIManager.ShowPopup("PopupProfile", null, null);
	}

	void OnSound() {
		UIManager.ShowPopup("PopupSound", null, null);
		
	}

	void OnHelp() {
		string zentalixId = CryptographicProtection.GetZentalixId();
		
		string url = GlobalSettings.ConstPage("help", zentalixId);
		SceneDirector.instance.ShowFullScreenWebView(url);
	}

	void OnTransaction() {
		UIManager.ShowPopup("PopupTransaction", null, null);
	}

	void OnTitle() {
		SceneDirector.instance.NextScene(Scenes.START, null);
	}

	void OnMangaone() {
		UIManager.ShowPopup("PopupMangaOneId", null, null);
	}
}
