/*
 * Drives the home scene, its header and the settings popups for a new player whose tutorial is
 * finished. Tests change the server's state directly through m_User, refetch where screens read
 * the client's cached user info, then open a scene or popup. They check labels, the web view URL,
 * the kept slider volumes or the OpenURL line the engine logs. Helpers find child components by
 * their object names and wait until a popup exists before returning it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Home and settings against the game server stand-in: the home scene's own start
/// chain (news, main data, banners, then its popups), the header, and the settings popups.
/// </summary>
public class HomeTests : PlayerWorld
{
	readonly GameServer.UserState m_User;

	public HomeTests()
	{
		// The title's steps for a new player: version, assets and master data, the first draw, the
		// account, the characters and the finished tutorial.
		NewDevice(("Start", typeof(StartScreen)), ("Main", typeof(Main)));
		m_User = NewPlayer();
		// Characters fetched and the tutorial marked finished, so every test starts from the same
		// home-ready account.
		Wait(UserDataManager.instance.FetchUserCharacters());
		Succeeds(UserDataManager.instance.FetchTutorial((int)TutorialHandler.TUTORIAL_STEP.FINISH));
	}

	static int Number(Component menu, string name)
	{
		// A wrong child name fails with a null reference, since Transform.Find returns null.
		return menu.transform.Find(name).GetComponent<NumberManager>().Value;
	}

	static T Popup<T>() where T : UIPopup
	{
		Run(() => UnityEngine.Object.FindObjectOfType<T>() != null);
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	/// <summary>The home scene, through its start chain to its first popup: the forced news.</summary>
	static PopupWebview Home()
	{
		SceneManager.LoadScene("Main");
		return Popup<PopupWebview>();
	}

	[Fact]
	public void HomeShowsTheUserInTheHeaderAndTheLoginBonusTheServerGrants()
	{
		m_User.Coin = 1234;
		m_User.Diamond = 30;
		m_User.FreeDiamond = 7;
		m_User.ExtHeart = 2;
		// The header reads the client's cached user info, so the new server values are fetched
		// before home opens.
		Wait(UserDataManager.instance.FetchUserInfo());

		// Closing the forced news lets the start chain go on to its next popup, the login bonus.
		Home().Hide();
		HeaderMenu header = UIManager.GetHeaderMenuWithoutCreate();
		Assert.Equal(1234, Number(header, "m_NumCoin"));
		// 37 is Diamond 30 plus FreeDiamond 7: the header shows both kinds together.
		Assert.Equal(37, Number(header, "m_NumDiamond"));
		Assert.Equal(2, Number(header, "m_NumHeartExt"));
		Assert.Equal(m_User.Name, header.transform.Find("m_TextUserName").GetComponent<UnityEngine.UI.Text>().text);

		PopupLoginBonus popup = Popup<PopupLoginBonus>();
		// A new account is on its first login day.
		Assert.Equal("1日目", popup.transform.Find("txtDay").GetComponent<UnityEngine.UI.Text>().text);
		popup.OnClick_Close();
		GameObject banInput = UnityEngine.Object.FindObjectOfType<Main>().transform.Find("banInput").gameObject;
		// The chain is over once Main's banInput object is deactivated; by then no popup may
		// remain.
		Run(() => !banInput.activeSelf);
		Assert.Equal(0, UIManager.CountPopup());

		// A reply without a bonus (false) leaves none, so the chain goes straight on.
		Succeeds(UserDataManager.instance.FetchNews());
		Assert.Null(ApiDataManager.instance.GetApiData(ApiDataEnum.LOGIN_BONUS));
	}

	[Fact]
	public void ForcedNewsOpensItsInfoPageInTheWebView()
	{
		PopupWebview popup = Home();
		// Exactly one unread forced news item is expected.
		ApiData.News forced = Assert.Single(UserDataManager.instance.GetUnreadNewsSortByPriority(NewsType.FORCE));
		WebViewObject web = popup.GetComponentInChildren<WebViewObject>();
		// The page is built from that item's id and the user's crypted id.
		Assert.Equal(GlobalSettings.InfoPage(forced.id.ToString(), m_User.CryptedUserId), web.Url);
		Assert.True(web.Visible);
	}

	[Fact]
	public void RenameThroughPopupNameEditReachesTheServerAndComesBackInUserInfo()
	{
		// The header exists before the rename, so its name label can be checked afterwards.
		UIManager.UpdateHeaderMenu();
		PopupNameEdit popup = (PopupNameEdit)UIManager.ShowPopup("PopupNameEdit");
		InputFieldOf(popup).text = "ミナト";
		popup.OnYes();
		// With every popup closed, the rename request has been answered.
		Run(() => UIManager.CountPopup() == 0);

		Assert.Equal("ミナト", m_User.Name);
		Assert.Equal("ミナト", UserDataManager.instance.Proxy.UserInfoData.name);
		Assert.Equal("ミナト", UIManager.GetHeaderMenuWithoutCreate().transform.Find("m_TextUserName").GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void AnEmptyNameIsNotSentAndTheEditStaysOpen()
	{
		string name = m_User.Name;
		PopupNameEdit popup = (PopupNameEdit)UIManager.ShowPopup("PopupNameEdit");
		InputFieldOf(popup).text = "";
		popup.OnYes();
		// Enough frames for any request to finish; the name must stay unchanged and the edit must
		// remain the one open popup.
		Engine.RunFrames(120);

		Assert.Equal(name, m_User.Name);
		Assert.Equal(1, UIManager.CountPopup());
	}

	static UnityEngine.UI.InputField InputFieldOf(PopupNameEdit popup)
	{
		return popup.transform.Find("m_NameField").GetComponent<UnityEngine.UI.InputField>();
	}

	[Fact]
	public void SoundVolumesSetThroughTheWidgetAreKeptAfterARestart()
	{
		SoundSettingWidget widget = SoundSettings();
		// The value is set and the handler called directly, as the slider's change would.
		Slider(widget, "m_BGM").value = 0.2f;
		widget.OnBGMChange(0.2f);
		Slider(widget, "m_SFX").value = 0.3f;
		widget.OnSFXChange(0.3f);
		Slider(widget, "m_VFX").value = 0.4f;
		widget.OnVFXChange(0.4f);

		// After the restart the values must come from what was kept, not from the live widget.
		Restart();
		widget = SoundSettings();
		Assert.Equal(0.2f, Slider(widget, "m_BGM").value);
		Assert.Equal(0.3f, Slider(widget, "m_SFX").value);
		Assert.Equal(0.4f, Slider(widget, "m_VFX").value);
	}

	/// <summary>The settings popup's sound button.</summary>
	static SoundSettingWidget SoundSettings()
	{
		((PopupSetting)UIManager.ShowPopup("PopupSetting")).OnButtonClick(1);
		// Two frames let the sound widget appear.
		Engine.RunFrames(2);
		return UnityEngine.Object.FindObjectOfType<SoundSettingWidget>();
	}

	static UnityEngine.UI.Slider Slider(SoundSettingWidget widget, string name)
	{
		return widget.transform.Find(name).GetComponent<UnityEngine.UI.Slider>();
	}

	[Fact]
	public void SettingsOpenTheHelpPageForThisUser()
	{
		var opened = new List<string>();
		// Opened URLs are seen only in the engine log; Substring(9) drops the nine characters of
		// "OpenURL: ".
		Engine.OnLog = line => { if (line.StartsWith("OpenURL: ")) opened.Add(line.Substring(9)); };
		try
		{
			PopupSetting popup = (PopupSetting)UIManager.ShowPopup("PopupSetting");
			// Button 2 is help, where SoundSettings uses button 1.
			popup.OnButtonClick(2);
			Engine.RunFrames(2);
		}
		finally
		{
			// The hook is cleared even on failure, so later tests' log lines are not collected.
			Engine.OnLog = null;
		}
		// Exactly one URL is opened: the help page for this user's crypted id.
		Assert.Equal(GlobalSettings.ConstPage("help", m_User.CryptedUserId), Assert.Single(opened));
	}
}
