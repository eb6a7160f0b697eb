/// <summary>
/// シーンをまたいで共有する上下のメニュー (HeaderMenu, FooterShortcut) の基底
/// UIManager が ShareMenu の下に作って持つ
/// 表示するユーザー情報 (UserDataManager の UserInfo) の読み書きもここで行う
/// </summary>
public class UIShareMenu : UIBase
{
	private ApiData.UserInfo m_UserInfo;

	protected override void OnInitialized()
	{
	}

	/// <summary>
	/// 表示に使うユーザー情報を UserDataManager の最新のものにする
	/// </summary>
	public void SetUserInfo()
	{
		m_UserInfo = UserDataManager.instance.Proxy.UserInfoData;
	}

	private ApiData.UserInfo UserInfo
	{
		get
		{
			if (m_UserInfo == null) SetUserInfo();
			return m_UserInfo;
		}
	}

	public string GetName() { return UserInfo.name; }
	public int GetLevel() { return UserInfo.level; }
	public int GetExp() { return UserInfo.exp; }
	public int GetCoin() { return UserInfo.coin; }
	public int GetDiamond() { return UserInfo.diamond; }
	public int GetDiamondFree() { return UserInfo.free_diamond; }
	public int GetHeart() { return UserInfo.heart; }
	public int GetHeartExt() { return UserInfo.ext_heart; }
	public string GetHeartDate() { return UserInfo.heart_date; }

	/// <summary>ハートを num 個増やす (減らすときは負の数)</summary>
	public void SetHeart(int num) { UserInfo.heart += num; }
	/// <summary>拡張ハートを num 個増やす (減らすときは負の数)</summary>
	public void SetHeartExt(int num) { UserInfo.ext_heart += num; }
	/// <summary>ハートの前回回復日時 ("yyyy-MM-dd HH:mm:ss")</summary>
	public void SetHeartDate(string date) { UserInfo.heart_date = date; }
}
