/*
 * Shows the player's profile from UserDataManager's proxy, all filled in Init: name, transfer
 * code, crypted_user_id, the front and support characters with their levels, and the high score.
 * The copy buttons copy the text already on the labels. OnNameChange opens PopupNameEdit with a
 * callback that refreshes the name label.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupProfile : UIPopup
{
	#region Members
	[SerializeField] private GameObject			m_FrontCharacterSpawn;
	[SerializeField] private LevelStarWidget	m_FrontLevel;
	[SerializeField] private Image				m_SupportCharacterImage;
	[SerializeField] private LevelStarWidget	m_SupportLevel;
	[SerializeField] private Text				m_NameLabel;
	[SerializeField] private Text				m_IdLabel;
	[SerializeField] private Text				m_CodeLabel;
	[SerializeField] private NumberManager		m_HighScoreLabel;
	#endregion

	
	#region override
	public override void Init (System.Collections.Generic.Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
	{
		base.Init (_Data, _CallBackOnDone);

		SetupName ();
		SetupCode ();
		SetupId ();
		SetupFrontChara ();
		SetupSupportChara ();
		SetupHighScore ();
	}
	#endregion

	#region Private Methods
	void SetupName ()
	{
		string name = UserDataManager.instance.Proxy.UserInfoData.name;
		m_NameLabel.text = name;
	}
	void SetupId ()
	{
		m_IdLabel.text = UserDataManager.instance.Proxy.UserInfoData.crypted_user_id;
	}
	void SetupCode()
	{
		m_CodeLabel.text = UserDataManager.instance.Proxy.UserInfoData.transfer_code;
	}

	void SetupFrontChara ()
	{
		int frontCharaId = UserDataManager.instance.Proxy.FrontChara;
		GameObject frontCharacter = CommonAvatarLoader.instance.LoadByUserCharaId(frontCharaId);
		UIUtil.AddChild(m_FrontCharacterSpawn, frontCharacter);

		// The level comes from the user's own character record, found by the same ID used for the
		// avatar.
		ApiData.UserCharacter userCharacter = UserDataManager.instance.GetUserCharacterByMasterId(frontCharaId);
		m_FrontLevel.Active (true).Setup ( userCharacter.level );
	}

	void SetupSupportChara ()
	{
		int supportCharaId = UserDataManager.instance.Proxy.SupportChara;
		// An ID of 0 leaves the support image and level widget as the prefab has them.
		if ( supportCharaId == 0 )
		{
			return;
		}
		ResourceManager.instance.SetupCharacterThumbnailById ( supportCharaId, m_SupportCharacterImage );
		
		ApiData.UserCharacter userCharacter = UserDataManager.instance.GetUserCharacterByMasterId(supportCharaId);
		m_SupportLevel.Active (true).Setup ( userCharacter.level );
	}

	void SetupHighScore ()
	{
		m_HighScoreLabel.forceSetValue ( UserDataManager.instance.Proxy.UserInfoData.high_score );
	}

	#endregion

	#region Methods
	public void OnCopy ()
	{
		// Copies the label text, which SetupId filled from crypted_user_id.
		Clipboard.Copy ( m_IdLabel.text );
	}



	public void OnNameChange ()
	{
		System.Action <object> onInitialized = (dict) =>
		{
			SetupName ();
		};

		// The callback passed to ShowPopup re-reads the name from the proxy, so the label shows a
		// name saved by PopupNameEdit.
		UIManager.ShowPopup ( "PopupNameEdit", null, onInitialized );
	}

	public void OnCopyCode()
	{
		Clipboard.Copy ( m_CodeLabel.text );
	}

	#endregion

}
