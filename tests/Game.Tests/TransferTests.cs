using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Account transfer: a player makes a transfer account (mail address and password) through
/// PopupTransferCode; on another device (its own data folder: no user, another App-Id) the title's
/// PopupTransfer leads to PopupTransferCodeInput, whose calls move the account there.
/// </summary>
public class TransferTests : PlayerWorld
{
	const string MAIL = "player@example.com", PASS = "secret12";
	readonly GameServer.UserState m_User;

	public TransferTests()
	{
		// NewDevice must come before NewPlayer so the player belongs to this first device; m_User
		// keeps that server record across later device switches.
		NewDevice();
		m_User = NewPlayer();
	}

	static PopupTransferCode MakeTransferAccount(string mail, string pass)
	{
		var popup = (PopupTransferCode)UIManager.ShowPopup("PopupTransferCode");
		Part<InputField>(popup, "m_InputMail").text = mail;
		Part<InputField>(popup, "m_InputPass1").text = pass;
		Part<InputField>(popup, "m_InputPass2").text = pass;
		popup.OnClick_Ok();
		Run(() => !ApiDataManager.instance.IsBusy);
		Engine.RunFrames(2);
		return popup;
	}

	static void TransferOnNewDevice(string mail, string pass)
	{
		// The fresh device has no user, so a moved account's Uuid must then equal this device's
		// EncryptAppId.
		NewDevice();
		((PopupTransfer)UIManager.ShowPopup("PopupTransfer")).OnClick_Transfer();
		Engine.RunFrames(2);
		PopupTransferCodeInput input = Find<PopupTransferCodeInput>();
		Part<InputField>(input, "InputMail").text = mail;
		Part<InputField>(input, "InputPass").text = pass;
		input.OnClick_OK();
	}

	[Fact]
	public void AnAccountMadeOnOneDeviceMovesToAnotherByItsMailAndPassword()
	{
		// For the eight-character "secret12" the shown password keeps its first four characters
		// and masks the other four, giving "secr****".
		Assert.Equal("secr****", Part<Text>(MakeTransferAccount(MAIL, PASS), "m_TxtInfoPass").text);
		string oldDevice = m_User.Uuid;

		TransferOnNewDevice(MAIL, PASS);
		Assert.Equal("データ引き継ぎ", CommonTitle());
		Assert.Equal(CryptographicProtection.EncryptAppId(), m_User.Uuid);
		Assert.NotEqual(oldDevice, m_User.Uuid);
		Assert.Single(m_Server.Users);
		Assert.Equal(m_User.UserId.ToString(), UserDataManager.instance.Proxy.UserInfoData.user_id);
		Assert.Equal(MAIL, PlayerPrefs.GetString(PopupTransferCode.SAVE_TOKEN_MAIL));
	}

	[Fact]
	public void AWrongPasswordIsRefusedAndTheAccountStaysWhereItWas()
	{
		MakeTransferAccount(MAIL, PASS);
		string device = m_User.Uuid;
		// The password differs only in its last character, so the refusal comes from the server's
		// comparison.
		TransferOnNewDevice(MAIL, "secret13");
		Assert.Equal("通信エラー:" + GameServer.Server.TRANSFER_MISMATCH, CommonTitle());
		Find<PopupCommon>().OnNO();
		Run(() => !ApiDataManager.instance.IsBusy);
		Assert.Equal(device, m_User.Uuid);
		Assert.False(CryptographicProtection.IsUserCreated());
	}

	[Fact]
	public void AMailAddressAnotherPlayerHoldsIsRefusedWithTheServersMessage()
	{
		MakeTransferAccount(MAIL, PASS);
		// A second device and player try to register the same mail; the refusal must leave no
		// saved password token.
		NewDevice();
		NewPlayer();
		MakeTransferAccount(MAIL, "other123");
		Assert.Equal("引継コード登録エラー", CommonTitle());
		Assert.Equal("このメールアドレスは使用されています", Part<Text>(Find<PopupCommon>(), "m_MessageLabel").text);
		Assert.False(PlayerPrefs.HasKey(PopupTransferCode.SAVE_TOKEN_PASS));
	}

	[Fact]
	public void AChangedPasswordIsTheOneThatMovesTheAccount()
	{
		PopupTransferCode code = MakeTransferAccount(MAIL, PASS);
		// OnChange(3) comes before the change-password fields are filled.
		code.OnChange(3);
		Part<InputField>(code, "m_ChangePassOld").text = PASS;
		Part<InputField>(code, "m_ChangePass1").text = "newpass1";
		Part<InputField>(code, "m_ChangePass2").text = "newpass1";
		code.OnClick_Ok();
		Run(() => !ApiDataManager.instance.IsBusy);
		TransferOnNewDevice(MAIL, "newpass1");
		Assert.Equal("データ引き継ぎ", CommonTitle());
		Assert.Equal(CryptographicProtection.EncryptAppId(), m_User.Uuid);
	}
}
