/*
 * Plays the gacha draw presentation: Start loads the Gacha_root prefab under the Canvas, sets
 * per-slot effects from the drawn characters' rarities and picks an animation set from the gacha
 * group id. The highest rarity found is kept in m_FlagCutin, which OnBtnClick uses to choose the
 * cut-in prefab and background sprite before firing the stored trigger. After that click, the tap
 * button leads to the result scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GachaEffect : SceneBase
{

	[SerializeField]
	private GameObject btnObjectStart;
	[SerializeField]
	private GameObject btnObjectSkip;
	[SerializeField]
	private Button tapButton;

	private GachaEffectManager m_Gem;

	/// <summary>
	/// Indexed by m_FlagCutin to build the cut-in prefab name, so a highest rarity of 3 loads
	/// "cutin_SSR".
	/// </summary>
	string[] rare = {
		"N",
		"R",
		"SR",
		"SSR"
	};

	private List<ApiData.GachaResult> m_GachaResult;

	private GameObject m_GachaRoot;
	private Animator m_RootAnim;
	private string m_AnimeExec;

	/// <summary>
	/// Highest rarity of at least 1 among the drawn characters; it stays 0 when none qualifies, and
	/// then no cut-in is loaded.
	/// </summary>
	private int m_FlagCutin;

	private static NoParameterDel mc;

	/// <summary>
	/// Static, so the value survives scene reloads and the tutorial popup is shown at most once
	/// while it lasts.
	/// </summary>
	private static bool isShowTutorialPopup = true;

	private void Start()
	{
		// The gacha BGM starts only from the stop callback, so it does not overlap the previous
		// stream.
		AudioManager.StopStream(0, delegate
		{
			AudioManager.PlayStream(0, AudioConstants.BGM(BGM.GACHA));
		});
		this.m_GachaRoot = ResourceManager.LoadPrefab("Prefabs/UI/Gacha/Gacha_root");
		this.m_Gem = this.m_GachaRoot.GetComponent<GachaEffectManager>();
		this.m_GachaResult = StaticMonoBehaviour<UserDataManager>.instance.Proxy.ListGachaResult;
		if (this.m_GachaResult != null && 0 < this.m_GachaResult.Count)
		{
			// Eleven effect slots are processed whatever the result count; slots past the last
			// result get both setEkubo and setEkuboSR called with false.
			for (int i = 0; i < 11; i++)
			{
				if (i < this.m_GachaResult.Count)
				{
					if (this.m_GachaResult[i].chara_id > 0 && 1 <= StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(this.m_GachaResult[i].chara_id).rarity && this.m_FlagCutin < StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(this.m_GachaResult[i].chara_id).rarity)
					{
						this.m_FlagCutin = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(this.m_GachaResult[i].chara_id).rarity;
					}
					// Rarity 2 or above calls setEkubo for the slot; lower rarities or a chara_id
					// of 0 call setEkuboSR.
					if (this.m_GachaResult[i].chara_id > 0 && 2 <= StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(this.m_GachaResult[i].chara_id).rarity)
					{
						this.m_Gem.setEkubo(i, false);
					}
					else
					{
						this.m_Gem.setEkuboSR(i, false);
					}
				}
				else
				{
					this.m_Gem.setEkubo(i, false);
					this.m_Gem.setEkuboSR(i, false);
				}
			}
		}
		this.m_GachaRoot.transform.parent = GameObject.Find("Canvas").transform;
		this.m_GachaRoot.transform.localPosition = UnityEngine.Vector3.zero;
		this.m_GachaRoot.transform.localScale = UnityEngine.Vector3.one;
		this.m_RootAnim = m_GachaRoot.GetComponent<Animator>();
		// Group ids below 20 other than 1 use SR-N, ids below 30 or exactly 1 use SSR, and the
		// rest use Event; for example 15 gives SR-N, 25 gives SSR, 40 gives Event.
		if (StaticMonoBehaviour<UserDataManager>.instance.Proxy.GachaGroupId < 20 && StaticMonoBehaviour<UserDataManager>.instance.Proxy.GachaGroupId != 1)
		{
			this.m_AnimeExec = "Gacha_SR-N";
			this.m_RootAnim.SetTrigger("Gacha_SR-N_wait");
		}
		else if (StaticMonoBehaviour<UserDataManager>.instance.Proxy.GachaGroupId < 30 || StaticMonoBehaviour<UserDataManager>.instance.Proxy.GachaGroupId == 1)
		{
			this.m_AnimeExec = "Gacha_SSR";
			this.m_RootAnim.SetTrigger("Gacha_SSR_wait");
		}
		else
		{
			this.m_AnimeExec = "Gacha_Event";
			this.m_RootAnim.SetTrigger("Gacha_Event_wait");
		}
		m_State = SCENE_STATE.READY;
		UIManager.ConnectionWait(false);
		if (!StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone && isShowTutorialPopup)
		{
			TutorialHandle();
		}
	}

	/// <summary>
	/// ガチャ実行のトリガー
	/// </summary>
	public void OnBtnClick()
	{
		if (this.m_FlagCutin > 0)
		{
			this.m_Gem.m_OnCutin = true;
			GameObject cutin = ResourceManager.LoadPrefab("Prefabs/UI/Gacha/cutin_" + rare[this.m_FlagCutin]);
			cutin.transform.SetParent(this.m_GachaRoot.transform.FindChild("GachaCutin_N-SSR"));
			cutin.transform.localPosition = Vector3.zero;
			cutin.transform.localScale = Vector3.one;
		}
		// At rarity 2 or above, the second background sprite is copied onto the first; otherwise
		// the first is copied onto the second, so both renderers show the same sprite.
		if (this.m_FlagCutin > 1)
		{
			this.m_GachaRoot.transform.FindChild("BGFx/GachaFxBg").GetComponent<SpriteRenderer>().sprite = this.m_GachaRoot.transform.FindChild("BGFx/GachaFxBg_2").GetComponent<SpriteRenderer>().sprite;
		}
        else
        {
			this.m_GachaRoot.transform.FindChild("BGFx/GachaFxBg_2").GetComponent<SpriteRenderer>().sprite = this.m_GachaRoot.transform.FindChild("BGFx/GachaFxBg").GetComponent<SpriteRenderer>().sprite;
		}
		this.m_RootAnim.SetTrigger(this.m_AnimeExec);
		// After rewiring, the next tap goes to the result scene instead of starting the animation
		// again.
		this.tapButton.onClick.RemoveAllListeners();
		this.tapButton.onClick.AddListener(OnBtnClickNextScene);

		this.btnObjectStart.SetActive(false);
		this.btnObjectSkip.SetActive(true);
	}

	public void OnBtnClickNextScene()
	{
		SceneDirector.instance.NextScene(Scenes.GACHA_RESULT, null);
	}

	private void TutorialHandle()
	{
		// Cleared before the delay so that a later Start does not queue another popup.
		isShowTutorialPopup = false;
		List<GameObject> hideObjs = new List<GameObject>();
		hideObjs.Add(Helper.FindChild(this, "GachaHand"));
		hideObjs.Add(Helper.FindChild(this, "GachaDumbbell"));
		hideObjs.Add(Helper.FindChild(this, "GachaReleaseFx"));
		hideObjs.Add(Helper.FindChild(this, "Musashi"));
		hideObjs.Add(Helper.FindChild(this, "btn"));

		// After 0.3 seconds the animator is paused and the listed objects are hidden while the
		// popup is open.
		StaticMonoBehaviour<AutoTimer>.instance.AddDelay(0.3f, () =>
		{
			m_RootAnim.enabled = false;
			foreach (GameObject item in hideObjs)
			{
				item.gameObject.SetActive(false);
			}

			PopupTutorial.Show(delegate
			{
				StartCoroutine(TutorialUserLogin(hideObjs));
			}, new int[]
			{
				0,
				18,
				1
			});
		});
	}

	private System.Collections.IEnumerator TutorialUserLogin(List<GameObject> hideObjs)
	{
		StaticMonoBehaviour<UserDataManager>.instance.LoginUser();
		// Polls once per second until the login is no longer busy, then shows the hidden objects
		// and resumes the animator.
		while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
		{
			yield return new WaitForSeconds(1f);
		}
		foreach (GameObject item in hideObjs)
		{
			item.gameObject.SetActive(true);
		}
		m_RootAnim.enabled = true;
	}
}
