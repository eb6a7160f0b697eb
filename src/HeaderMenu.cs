/*
 * Header that shows the user's name, heart icons, extra-heart count, coins, diamonds, level and
 * experience gauge, reading values through getters inherited from UIShareMenu. UpdateHeader
 * redraws every part once master data is ready. Update then runs each frame to add back one heart
 * when the recovery time passes and to write the countdown text. DrawHeart derives the next
 * recovery time from the stored heart date plus the master recovery interval. UseHeart spends
 * normal hearts before extra ones. Header buttons go through OnClickButton, which builds a handler
 * name from an enum and calls it with Invoke.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class HeaderMenu : UIShareMenu
{
	/// <summary>
	/// NUM_HEART is the number of heart images the code expects to exist. NUM_HEART_DRAW_TIME is
	/// the heart count at or below which Update shows the countdown instead of empty text.
	/// </summary>
	public const int NUM_HEART = 5;
	public const int NUM_HEART_DRAW_TIME = 3;
	
	[SerializeField]
	private Image[] 			m_ImgHeart = new Image[NUM_HEART];
	[SerializeField]
	private Text				m_TextUserName;
	[SerializeField]
	private GameObject			m_HeartBreakEffect;
	[SerializeField]
	private NumberManager		m_NumHeartExt;
	[SerializeField]
	private NumberManager		m_NumCoin;
	[SerializeField]
	private NumberManager		m_NumDiamond;
	[SerializeField]
	private NumberManager		m_NumLv;
	[SerializeField]
	private Image 				m_ImgGageExp;
	[SerializeField]
	private ExpGageManager		m_ExpGageManager;

	[SerializeField]
	private GameObject 			m_Cover;

	[SerializeField]
	private EffectButton 		m_BtnHome;
	[SerializeField]
	private Text 				m_TextTimeRemain;
	[SerializeField]
	private Text 				playerGetExpEffect;
	private Button 				m_BtnPlay;

	// プレイ中など、一時的に消費して表示したい場合に使用するもの
	public int MinusCoin;
	public int	MinusDiamond;

	/// <summary>
	/// Hearts missing below five, as set by DrawHeart. It starts at -1, and Update checks recovery
	/// only while it is above zero.
	/// </summary>
	private int 				m_NumNeedHeart = -1;
	private DateTime 			m_TimeNextRecover;
	private TimeSpan 			m_TimeRemain;
	private GameObject 			btnHome;

	#region プロパティ
	public Text TextTimeRemain{
		get{
			return m_TextTimeRemain;
		}
	}
	#endregion プロパティ

	enum BUTTON_INDEX{
		PROFILE,
		LIFE,
		COIN,
		DIAMOND,
	}

	void Start()
	{
		playerGetExpEffect.transform.parent.gameObject.SetActive(false);
		OnCover(false);
	}
	
	// Update is called once per frame
	private void Update()
	{
		// When the deadline passes, one heart is added and the heart date becomes the scheduled
		// time m_TimeNextRecover rather than now. DrawHeart then adds the interval to that date.
		// Example: with a 600 s interval and a deadline of 12:00:00 reached at 12:03, the next
		// deadline is 12:10:00, not 12:13.
		if(0 < m_NumNeedHeart){
			if(m_TimeNextRecover <= DateTime.Now){
				Debug.Log("m_NumNeedHeart : " + m_NumNeedHeart + " / check time : " + m_TimeNextRecover + " < " + DateTime.Now);
				SetHeart(1);
				SetHeartDate(m_TimeNextRecover.ToString("yyyy-MM-dd HH:mm:ss"));
				DrawHeart();
			}
		}
		// Only the Minutes and Seconds parts of the span are printed, so hours are dropped: a
		// 1h05m30s wait shows "05:30".
		if(GetHeart() <= NUM_HEART_DRAW_TIME){
			m_TimeRemain = m_TimeNextRecover - DateTime.Now;
			m_TextTimeRemain.text = string.Format("{0:D2}", m_TimeRemain.Minutes) + ":" + string.Format("{0:D2}", m_TimeRemain.Seconds);
		} else {
			m_TextTimeRemain.text = string.Empty;
		}
	}
	
	#region UI制御
	/// <summary>
	/// Returns early because DrawHeart reads the recovery interval from master global data.
	/// UpdateHeader_LocalTest runs the same sequence without this guard.
	/// </summary>
	public void UpdateHeader()
	{
        if(!MasterDataManager.instance.IsReady) {
            return;
        }
        SetUserInfo();
		DrawName();
		DrawHeart();
		DrawCoin();
		DrawDiamond();
		DrawLevel();
		DrawGageExp();
	}

	public void UpdateHeader_LocalTest()
	{
        SetUserInfo();
        DrawName();
        DrawHeart();
        DrawCoin();
        DrawDiamond();
        DrawLevel();
        DrawGageExp();
    }

	//パネル上のお金アイコンを光らせる
	public void ChangeCondAnimeCoin(bool flag)
	{
		m_NumCoin.SetAnime(flag);
	}

	public void DrawName()
	{
		m_TextUserName.text = GetName();
	}
	
	// 回復時間による時間の回復
	public void ProcRecoverHeart(float time)
	{
	}
	/// <summary>
	/// Shows the first numHeart images and hides the rest, then sets the extra-heart number. Below
	/// five hearts it recomputes the recovery deadline. The stored heart date must match
	/// "yyyy-MM-dd HH:mm:ss" exactly, or ParseExact throws.
	/// </summary>
	public void DrawHeart()
	{
		int numHeart = GetHeart();
		for(int i = 0; i < m_ImgHeart.Length; i++){
			if(i < numHeart){
				m_ImgHeart[i].gameObject.SetActive(true);
			} else {
				m_ImgHeart[i].gameObject.SetActive(false);
			}
		}
		m_NumHeartExt.Value = GetHeartExt();

		// A count of -1 is treated as zero hearts, and m_NumNeedHeart keeps its previous value. At
		// five or more hearts, m_NumNeedHeart becomes 0 and Update stops checking recovery.
		if(numHeart < 5){
			if(-1 == numHeart){
				numHeart = 0;
			} else {
			m_NumNeedHeart = 5 - numHeart;
			}
			Debug.Log("*** m_NumNeedHeart : " + m_NumNeedHeart);
			Debug.Log("*** last time heart recover or first decreese : " + GetHeartDate());
			DateTime date = DateTime.ParseExact(GetHeartDate(), "yyyy-MM-dd HH:mm:ss", null);
			// time_recover_heart is in seconds and is split into hours, minutes and seconds.
			// Example: 3725 gives 3725/3600 = 1 h, (3725/60)%60 = 2 min and 3725%60 = 5 s.
			m_TimeNextRecover = date + new TimeSpan(MasterDataManager.instance.GetGlobalData().time_recover_heart / 3600, 
			                                        (MasterDataManager.instance.GetGlobalData().time_recover_heart / 60) % 60,
			                                        MasterDataManager.instance.GetGlobalData().time_recover_heart % 60);
			Debug.Log("m_TimeNextRecover : " + m_TimeNextRecover.ToString("yyyy-MM-dd HH:mm:ss"));
		} else {
			m_NumNeedHeart = 0;
		}
	}

	/// <summary>
	/// The call does nothing when normal plus extra hearts are fewer than num_use. Example: 2
	/// normal, 3 extra, using 4 takes 2 normal and 2 extra.
	/// </summary>
	public void UseHeart(int num_use = 1)
	{
		int		numHeart = GetHeart();
		int		numHeartEx = GetHeartExt();
		Debug.Log("UseHeart() --- numHeart : " + numHeart + " / numHeartEx : " + numHeartEx);

		int		num_use_heart = 0;
		int		num_use_heart_ex = 0;
		// 有効ハートの方が多い
		if(0 <= numHeart + numHeartEx - num_use){
			if(0 <= numHeart - num_use){
				// 通常ハートのみで足りる
				num_use_heart = num_use;
			} else {
				// EXハートを使用する
				num_use_heart = numHeart;
				num_use_heart_ex = num_use - numHeart;
			}
			Debug.Log("***** num_use_heart : " + num_use_heart + " / num_use_heart_ex : " + num_use_heart_ex);
			
			if(0 < num_use_heart){
				// Spending from a full set starts the recovery clock at this moment, because no
				// deadline was running before.
				if(numHeart == HeaderMenu.NUM_HEART){
					// 通常ハートがMAXだったら回復時刻を変える
					SetHeartDate(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
				}
				
				SetHeart(-num_use_heart);
				DrawHeart();
				
				// The break effect is placed on each image index just emptied, i in (numHeart -
				// used - 1, numHeart - 1]. Example: 5 hearts, using 2 gives i = 3 and 4. There is
				// one effect object, so with several hearts it ends on the highest index.
				// Switching it off and on restarts it, and the delayed callback hides it after one
				// second if it still exists.
				for(int i = 0; i < m_ImgHeart.Length; i++){
					if(numHeart - num_use_heart - 1 < i && i <= numHeart - 1){
						m_HeartBreakEffect.transform.position = m_ImgHeart[i].transform.position;
						m_HeartBreakEffect.gameObject.SetActive(false);
						m_HeartBreakEffect.gameObject.SetActive(true);
						AutoTimer.instance.AddDelay(1.0f, delegate(){   
							if (m_HeartBreakEffect != null && m_HeartBreakEffect.gameObject != null) {
								m_HeartBreakEffect.gameObject.SetActive(false);
							}
						});
					}
				}
			}
			if(0 < num_use_heart_ex){
				// The displayed extra count is set directly from the value read earlier, before
				// SetHeartExt stores the change.
				m_NumHeartExt.Value = numHeartEx - num_use_heart_ex;
				SetHeartExt(-num_use_heart_ex);
			}
		}
	}
	#endregion UI制御

	#region 追加
	public void DrawCoin()
	{
		// メニュー表示開始時に、コイン減算タイミングのテストなどを実施するとき用
		m_NumCoin.Value = GetCoin() - MinusCoin;
	}
	public void DrawDiamond()
	{
		m_NumDiamond.Value = GetDiamond() + GetDiamondFree() - MinusDiamond;

	}
	public void DrawLevel()
	{
		// The smaller of the cached level and the current level is shown. Example: cached 4 and
		// current 5 shows 4, so the display can catch up later.
		if (UserDataManager.instance.CachedUserInfo != null) {
			if (UserDataManager.instance.CachedUserInfo.level < GetLevel()) {
				m_NumLv.Value = UserDataManager.instance.CachedUserInfo.level;
			} else {
				m_NumLv.Value = GetLevel();
			}
		} else {
			m_NumLv.Value = GetLevel();
		}
	}

	public void DrawGageExp()
	{
		if (UserDataManager.instance.CachedUserInfo != null) {
			// With cached info, the gauge receives both the old and new level and experience.
			// Without it, only the current values are passed.
			m_ExpGageManager.SetData(TypeExp.USER, UserDataManager.instance.CachedUserInfo.level, GetLevel(), UserDataManager.instance.CachedUserInfo.exp, GetExp(), false);
		} else {
			m_ExpGageManager.SetData(TypeExp.USER, GetLevel(), GetExp());
		}
	}

	/// <summary>
	/// Handlers are private and found by name at run time, so renaming OnProfile, OnLife, OnCoin or
	/// OnDiamond, or reordering BUTTON_INDEX, breaks the matching button with no compile error.
	/// </summary>
	public void OnClickButton(int buttonIndex)
	{
		// メソッドにしてInvoke
		string methodName = ((BUTTON_INDEX)buttonIndex).ToString();	// LIFE→Life
		methodName = MasterData.Utility.StartCapital(methodName);	// Life
		methodName = string.Format("On{0}", methodName);			// OnLife
		Invoke(methodName, 0.0f);
	}
	//プレイヤーのEXPを獲得した際に演出を表示する
	public void ShowPlayerGetExpEffect(int exp,bool isShow)
	{
		// Deactivating before activating restarts the effect even when it is already showing.
		if (isShow) {
			playerGetExpEffect.transform.parent.gameObject.SetActive (false);
			playerGetExpEffect.transform.parent.gameObject.SetActive (true);
			playerGetExpEffect.text = "+" + exp.ToString();
		} else {
			playerGetExpEffect.transform.parent.gameObject.SetActive (false);
		}
	}
	//コインとダイヤを更新する
	public void UpdateCoinAndDiamond()
	{
		DrawCoin ();
		DrawDiamond ();
	}

	void OnProfile()
	{
		UIManager.ShowPopup("PopupProfile");
	}

	void OnLife()
	{
		Debug.Log("-------------------------------------------------- HeaderMenu.OnDiamond();");
		UIManager.OpenMenuExchangeHeart();
	}
	void OnCoin()
	{
		Debug.Log("-------------------------------------------------- HeaderMenu.OnCoin();");
		UIManager.OpenMenuExchangeCoin();
	}
	void OnDiamond()
	{
		Debug.Log("-------------------------------------------------- HeaderMenu.OnDiamond();");
		UIManager.OpenMenuBuyDiamond();
	}

	public void OnHome()
	{
		Debug.Log("-------------------------------------------------- HeaderMenu.OnHome();");
		SceneDirector.instance.NextScene(Scenes.MAIN, null);
	}

	public void OnCover(bool flag)
	{
		m_Cover.SetActive (flag);
	}

	#endregion 追加
}
