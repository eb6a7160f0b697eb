/*
 * Fills the level and level-bonus labels from the live user info. When no cached user info exists,
 * the popup hides at once and skips setup.
 */
using UnityEngine;
using UnityEngine.UI;
using MasterData;
using ApiData;

/// <summary>
/// まんがぱわーメーターの画面です
/// レベルごとの％や仕組みが遊ぶ人には不思議なんで、遊び方に書いておきます、です
/// </summary>
public class PopupPlayerLevelUp : UIPopup
{
	private const int SUBSTRACT_OFFSET = 1000;

	#region Members
	[SerializeField] private Text			m_LabelLevelAmount;
	[SerializeField] private Text			m_LabelLevelBonus;
	[SerializeField] private LevelStarWidget		m_LevelWidget;
	#endregion



	#region Methods
	public override void Init (System.Collections.Generic.Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
	{
		// The early return means base.Init is never called in this case.
		if ( UserDataManager.instance.CachedUserInfo == null )
		{
			Hide ();
			return;
		}
		SetupUI ();


		base.Init (_Data, _CallBackOnDone);
	}

	void SetupUI ()
	{
		UserInfo cachedUser = UserDataManager.instance.CachedUserInfo;
		UserInfo currentUser = UserDataManager.instance.Proxy.UserInfoData.Clone<UserInfo>();
		int level = currentUser.level;
		// Worked example: a score_bonus of 1150 minus 1000 is 150, times 0.1 gives 15, which is
		// shown as 15%.
		float levelBonus = MasterDataManager.instance.GetExpPlayerByLevel(level).score_bonus - SUBSTRACT_OFFSET;

		levelBonus *= 0.1f;

		// Each label's prefab text is used as the format template, so it must contain {0}.
		m_LabelLevelAmount.text = string.Format (m_LabelLevelAmount.text, level);
		m_LabelLevelBonus.text = string.Format (m_LabelLevelBonus.text, (levelBonus)+"%");
		
		m_LevelWidget.Setup ( level ).Active (true);
	}
	#endregion
}
