/*
 * Shows a gacha confirmation popup. Init reads balances, costs, appeal levels, step counts and a
 * draw limit from the m_Data dictionary. It shows one panel for each currency whose balance is
 * zero or more, and disables each draw button whose cost is zero or less or is above the balance.
 * Every key Init reads must be present, because the Dictionary indexer throws on a missing key
 * before Convert.ToInt32 is reached. The draw handlers write the chosen draw id into m_Data under
 * "exec", turn off all four draw buttons and hide the popup. Two other handlers open the diamond
 * purchase or coin exchange menu instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupGacha : UIPopup
{
	#region EDITOR_SETTING_MEMBER
	//---------------------------------------
	// SerializeField
	// ここまで
	//---------------------------------------

	[SerializeField] private Text	m_lblTitle;	// 題名
	[SerializeField] private GameObject		m_Coin;					// コイン
	[SerializeField] private GameObject		m_Diamond;				// ダイヤ
	[SerializeField] private GameObject		m_EventPoint;			// イベントポイント
	[SerializeField] private NumberManager		m_NumCoinHave;			// コイン所持数
	[SerializeField] private NumberManager		m_NumCoinNeedOne;		// コイン必要数(1回ガチャ)
	[SerializeField] private NumberManager		m_NumCoinNeedTen;		// コイン必要数(10回ガチャ)
	[SerializeField] private NumberManager		m_NumDiamondHave;		// ダイヤ所持数
	[SerializeField] private NumberManager		m_NumDiamondNeedOne;	// ダイヤ必要数(1回ガチャ)
	[SerializeField] private NumberManager		m_NumDiamondNeedTen;	// ダイヤ必要数(10回ガチャ)
	[SerializeField] private NumberManager		m_NumEventPointHave;		// イベントポイント所持数
	[SerializeField] private NumberManager		m_NumEventPointNeedOne;	// イベントポイント必要数(1回ガチャ)
	[SerializeField] private NumberManager		m_NumEventPointNeedTen;	// イベントポイント必要数(10回ガチャ)
	[SerializeField] private EffectButton	m_BtnOne;				// 1回購入ボタン
	[SerializeField] private EffectButton	m_BtnTen;				// 10回購入ボタン
	[SerializeField] private EffectButton	m_BtnOne2;				// 1回購入(パーセント表示→限界突破素材)ボタン
	[SerializeField] private EffectButton	m_BtnTen2;				// 10回購入(パーセント表示→限界突破素材)ボタン
	/// <summary>
	/// Indexed by appeal level minus one, so level 1 uses element 0; a level above the array length
	/// throws IndexOutOfRangeException.
	/// </summary>
	[SerializeField] private Sprite[]		iconAppear;				// ○％(アピール度)アイコン

	#endregion

	#region PRIVATE_MEMBER
	//---------------------------------------
	// Enum
	// ここから
	//---------------------------------------



	//---------------------------------------
	// List
	// ここから
	//---------------------------------------
	private List<ApiData.EventInfo> m_EventInfo;

	//---------------------------------------
	// String 基本型
	// ここから
	//---------------------------------------
	//---------------------------------------
	// int, long, float, double 基本型
	// ここから
	//---------------------------------------

	//---------------------------------------
	// bool 基本型
	// ここから
	//---------------------------------------

	//---------------------------------------
	// Class型
	// ここから
	//---------------------------------------

	#endregion

	#region OVERRIDE_ABSTRACT_METHOD
	//---------------------------------------
	// 抽象メソッドのオーバーライド
	// ここから
	//---------------------------------------

	//---------------------------------------
	// Class型
	// ここから
	//---------------------------------------
	public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
	{
		base.Init(_Data, _CallBackOnDone);

		// 題名
		m_lblTitle.text = (string)m_Data["title"];

		// All three currency panels start hidden, and each block below reveals its own panel only
		// when its balance is zero or more, so a negative balance such as -1 keeps that panel
		// hidden.
		m_Coin.SetActive(false);
		m_Diamond.SetActive(false);
		m_EventPoint.SetActive(false);

		// 数字の表示
		if (0 <= System.Convert.ToInt32(m_Data["have_coin"])) {	//コイン表示
			m_Coin.SetActive(true);

			// Coin panel: need_one and need_ten drive m_BtnOne and m_BtnTen; for example have_coin
			// 300, need_one 100 and need_ten 1000 leave the single-draw button untouched and
			// disable the ten-draw button.
			m_NumCoinHave.Value = System.Convert.ToInt32(m_Data["have_coin"]);
			if (0 < System.Convert.ToInt32(m_Data["need_one"])) {
				m_NumCoinNeedOne.Value = System.Convert.ToInt32(m_Data["need_one"]);
				if (System.Convert.ToInt32(m_Data["have_coin"]) < System.Convert.ToInt32(m_Data["need_one"])) {
					// Init only ever switches buttons off, never on, so a button not disabled here
					// keeps whatever enabled state it already had.
					m_BtnOne.enabled = false;
				}
			} else {
				// A cost of zero or less counts as not offered, so the button is disabled and the
				// cost number is not written.
				m_BtnOne.enabled = false;
			}
			if (0 < System.Convert.ToInt32(m_Data["need_ten"])) {
				m_NumCoinNeedTen.Value = System.Convert.ToInt32(m_Data["need_ten"]);
				if (System.Convert.ToInt32(m_Data["have_coin"]) < System.Convert.ToInt32(m_Data["need_ten"])) {
					m_BtnTen.enabled = false;
				}
			} else {
				m_BtnTen.enabled = false;
			}
		}
		if (0 <= System.Convert.ToInt32(m_Data["have_diamond"])) {	//ダイヤ表示
			m_Diamond.SetActive(true);

			// The diamond panel uses the separate need_one2 and need_ten2 costs and the second
			// pair of buttons, m_BtnOne2 and m_BtnTen2.
			m_NumDiamondHave.Value = System.Convert.ToInt32(m_Data["have_diamond"]);
			if (0 < System.Convert.ToInt32(m_Data["need_one2"])) {
				m_NumDiamondNeedOne.Value = System.Convert.ToInt32(m_Data["need_one2"]);
				if (System.Convert.ToInt32(m_Data["have_diamond"]) < System.Convert.ToInt32(m_Data["need_one2"])) {
					m_BtnOne2.enabled = false;
				}
			} else {
				m_BtnOne2.enabled = false;
			}
			if (0 < System.Convert.ToInt32(m_Data["need_ten2"])) {
				m_NumDiamondNeedTen.Value = System.Convert.ToInt32(m_Data["need_ten2"]);
				if (System.Convert.ToInt32(m_Data["have_diamond"]) < System.Convert.ToInt32(m_Data["need_ten2"])) {
					m_BtnTen2.enabled = false;
				}
			} else {
				m_BtnTen2.enabled = false;
			}
		}
		// have_diamond_bought reuses the diamond panel and its counters but is checked against
		// need_one and m_BtnOne; when both this and have_diamond are zero or more, this block runs
		// second and overwrites the diamond balance and single-draw cost shown. It has no ten-draw
		// check.
		if (0 <= System.Convert.ToInt32(m_Data["have_diamond_bought"])) {	//ダイヤ表示
			m_Diamond.SetActive(true);

			m_NumDiamondHave.Value = System.Convert.ToInt32(m_Data["have_diamond_bought"]);
			if (0 < System.Convert.ToInt32(m_Data["need_one"])) {
				m_NumDiamondNeedOne.Value = System.Convert.ToInt32(m_Data["need_one"]);
				if (System.Convert.ToInt32(m_Data["have_diamond_bought"]) < System.Convert.ToInt32(m_Data["need_one"])) {
					m_BtnOne.enabled = false;
				}
			} else {
				m_BtnOne.enabled = false;
			}
		}
		// The event-point panel shares the need_one and need_ten keys and the buttons of the coin
		// panel, so if both panels show, a button is disabled when either balance falls short.
		if (0 <= System.Convert.ToInt32(m_Data["have_event_point"]))
		{	//イベントポイント表示
			m_EventPoint.SetActive(true);

			// Only the first event entry's icon_type is used; when it is above zero, the sprite
			// named "pointIcon" plus that number (icon_type 3 gives "pointIcon3") is set on the
			// have, needOne and needTen icons.
			m_EventInfo = (List<ApiData.EventInfo>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.EVENT_INFO);
			if (null != m_EventInfo && 0 < m_EventInfo.Count && 0 < m_EventInfo[0].icon_type) {
				StaticMonoBehaviour<ResourceManager>.instance.SetupPuzzleBg("pointIcon" + m_EventInfo[0].icon_type, m_EventPoint.transform.FindChild("have/Icon").GetComponent<Image>());
				StaticMonoBehaviour<ResourceManager>.instance.SetupPuzzleBg("pointIcon" + m_EventInfo[0].icon_type, m_EventPoint.transform.FindChild("needOne/Icon").GetComponent<Image>());
				StaticMonoBehaviour<ResourceManager>.instance.SetupPuzzleBg("pointIcon" + m_EventInfo[0].icon_type, m_EventPoint.transform.FindChild("needTen/Icon").GetComponent<Image>());
			}

			m_NumEventPointHave.Value = System.Convert.ToInt32(m_Data["have_event_point"]);
			if (0 < System.Convert.ToInt32(m_Data["need_one"])) {
				m_NumEventPointNeedOne.Value = System.Convert.ToInt32(m_Data["need_one"]);
				if (System.Convert.ToInt32(m_Data["have_event_point"]) < System.Convert.ToInt32(m_Data["need_one"])) {
					m_BtnOne.enabled = false;
				}
			} else {
				m_BtnOne.enabled = false;
			}
			if (0 < System.Convert.ToInt32(m_Data["need_ten"])) {
				m_NumEventPointNeedTen.Value = System.Convert.ToInt32(m_Data["need_ten"]);
				if (System.Convert.ToInt32(m_Data["have_event_point"]) < System.Convert.ToInt32(m_Data["need_ten"])) {
					m_BtnTen.enabled = false;
				}
			} else {
				m_BtnTen.enabled = false;
			}
		}

		// 実行可能回数の表示
		if (0 < System.Convert.ToInt32(m_Data["limit"]) && null != gameObject.transform.FindChild("Background/Buttons/remain") && null != gameObject.transform.FindChild("Background/Buttons/remain")) {
			// Shown only when limit is above zero; the text displays num_do, so num_do 2 reads as
			// "あと2回".
			gameObject.transform.FindChild("Background/Buttons/remain").GetComponent<Text>().text = "実行可能回数:あと" + System.Convert.ToInt32(m_Data["num_do"]).ToString() + "回";
		}

		// アピール度の表示
		if (0 < System.Convert.ToInt32(m_Data["one_appeal"])) {
			// A level of 2 picks iconAppear[1]; values of zero or less leave the badge as it was.
			gameObject.transform.FindChild("discount1").gameObject.SetActive(true);
			gameObject.transform.FindChild("discount1").GetComponent<Image>().sprite = iconAppear[System.Convert.ToInt32(m_Data["one_appeal"]) - 1];
		}
		if (0 < System.Convert.ToInt32(m_Data["ten_appeal"])) {
			gameObject.transform.FindChild("discount11").gameObject.SetActive(true);
			gameObject.transform.FindChild("discount11").GetComponent<Image>().sprite = iconAppear[System.Convert.ToInt32(m_Data["ten_appeal"]) - 1];
		}
		if (0 < System.Convert.ToInt32(m_Data["one2_appeal"])) {
			// Outside a GameObject named "PopupGacha2", the second-currency appeal shares
			// discount1 with one_appeal and, running later, overwrites its sprite; in PopupGacha2
			// it has its own discount2_1 badge.
			if(gameObject.name != "PopupGacha2")
			{
				gameObject.transform.FindChild("discount1").gameObject.SetActive(true);
				gameObject.transform.FindChild("discount1").GetComponent<Image>().sprite = iconAppear[System.Convert.ToInt32(m_Data["one2_appeal"]) - 1];
			}
			else
			{
				gameObject.transform.FindChild("discount2_1").gameObject.SetActive(true);
				gameObject.transform.FindChild("discount2_1").GetComponent<Image>().sprite = iconAppear[System.Convert.ToInt32(m_Data["one2_appeal"]) - 1];
			}
		}
		if (0 < System.Convert.ToInt32(m_Data["ten2_appeal"])) {
			if(gameObject.name != "PopupGacha2")
			{
				gameObject.transform.FindChild("discount11").gameObject.SetActive(true);
				gameObject.transform.FindChild("discount11").GetComponent<Image>().sprite = iconAppear[System.Convert.ToInt32(m_Data["ten2_appeal"]) - 1];
			}
			else
			{
				gameObject.transform.FindChild("discount2_11").gameObject.SetActive(true);
				gameObject.transform.FindChild("discount2_11").GetComponent<Image>().sprite = iconAppear[System.Convert.ToInt32(m_Data["ten2_appeal"]) - 1];
			}
		}

		// 必要○%ステップの表示
		if (0 < System.Convert.ToInt32(m_Data["num_one_step"])) {
			// Step labels sit on Confirm/btnNO for the single draw and on btnYES for the ten draw,
			// matching OnNO and OnYES; num_one_step 3 shows "step3!".
			gameObject.transform.FindChild("Background/Buttons/Confirm/btnNO/step").gameObject.SetActive(true);
			gameObject.transform.FindChild("Background/Buttons/Confirm/btnNO/step/num_step").GetComponent<Text>().text = "step" + System.Convert.ToInt32(m_Data["num_one_step"]) + "!";
		}
		if (0 < System.Convert.ToInt32(m_Data["num_ten_step"])) {
			gameObject.transform.FindChild("Background/Buttons/Confirm/btnYES/step").gameObject.SetActive(true);
			gameObject.transform.FindChild("Background/Buttons/Confirm/btnYES/step/num_step").GetComponent<Text>().text = "step" + System.Convert.ToInt32(m_Data["num_ten_step"]) + "!";
		}
		if (0 < System.Convert.ToInt32(m_Data["num_one2_step"])) {
			// The same name test as the appeal badges chooses between the shared Confirm buttons
			// and the Confirm2 pair.
			if(gameObject.name != "PopupGacha2")
			{
				gameObject.transform.FindChild("Background/Buttons/Confirm/btnNO/step").gameObject.SetActive(true);
				gameObject.transform.FindChild("Background/Buttons/Confirm/btnNO/step/num_step").GetComponent<Text>().text = "step" + System.Convert.ToInt32(m_Data["num_one2_step"]) + "!";
			}
			else
			{
				gameObject.transform.FindChild("Background/Buttons/Confirm2/btnNO/step").gameObject.SetActive(true);
				gameObject.transform.FindChild("Background/Buttons/Confirm2/btnNO/step/num_step").GetComponent<Text>().text = "step" + System.Convert.ToInt32(m_Data["num_one2_step"]) + "!";
			}
		}
		if (0 < System.Convert.ToInt32(m_Data["num_ten2_step"])) {
			if(gameObject.name != "PopupGacha2")
			{
				gameObject.transform.FindChild("Background/Buttons/Confirm/btnYES/step").gameObject.SetActive(true);
				gameObject.transform.FindChild("Background/Buttons/Confirm/btnYES/step/num_step").GetComponent<Text>().text = "step" + System.Convert.ToInt32(m_Data["num_ten2_step"]) + "!";
			}
			else
			{
				gameObject.transform.FindChild("Background/Buttons/Confirm2/btnYES/step").gameObject.SetActive(true);
				gameObject.transform.FindChild("Background/Buttons/Confirm2/btnYES/step/num_step").GetComponent<Text>().text = "step" + System.Convert.ToInt32(m_Data["num_ten2_step"]) + "!";
			}
		}
	}

	protected override void OnInitialized()
	{
		// A popup opened without data closes itself straight away.
		if (null == m_Data) {
			Hide();
			return;
		}
	}

	//---------------------------------------
	// 抽象メソッドのオーバーライド
	// ここまで
	//---------------------------------------
	#endregion

	#region PUBLIC_PUBLIC_METHOD
	//---------------------------------------
	// 汎用的に利用可能な public メソッド
	// ここから
	//---------------------------------------
	public void OnOK() {
		Hide();
	}
	public void OnYES() {
		// Ten-draw: id_ten is used when it is zero or more, and a negative id_ten such as -1 falls
		// back to id_ten2; the choice is left in m_Data under "exec" before the popup hides.
		if (-1 < System.Convert.ToInt32(m_Data["id_ten"])) {
			m_Data["exec"] = System.Convert.ToInt32(m_Data["id_ten"]);
		} else {
			m_Data["exec"] = System.Convert.ToInt32(m_Data["id_ten2"]);
		}
		BtnOff();
		Hide();
	}
	public void OnNO() {
		// Single-draw counterpart of OnYES, choosing id_one or else id_one2.
		if (-1 < System.Convert.ToInt32(m_Data["id_one"])) {
			m_Data["exec"] = System.Convert.ToInt32(m_Data["id_one"]);
		} else {
			m_Data["exec"] = System.Convert.ToInt32(m_Data["id_one2"]);
		}
		BtnOff();
		Hide();
	}
	public void OnYES2() {
		// Always records id_ten2, for the Confirm2 ten-draw button.
		m_Data["exec"] = System.Convert.ToInt32(m_Data["id_ten2"]);
		BtnOff();
		Hide();
	}
	public void OnNO2() {
		m_Data["exec"] = System.Convert.ToInt32(m_Data["id_one2"]);
		BtnOff();
		Hide();
	}

	/// <summary>
	/// Turns off the component of each assigned draw button, skipping null references; every draw
	/// handler calls it before Hide.
	/// </summary>
	private void BtnOff() {
		if (null != m_BtnOne) { m_BtnOne.enabled = false; }
		if (null != m_BtnTen) { m_BtnTen.enabled = false; }
		if (null != m_BtnOne2) { m_BtnOne2.enabled = false; }
		if (null != m_BtnTen2) { m_BtnTen2.enabled = false; }
	}

	public void OnBuyDiamond() {
		Debug.Log("-------------------------------------------------- PopupGacha.OnBuyDiamond()");
		// Opens the diamond purchase menu with a null argument, then closes this popup.
		UIManager.OpenMenuBuyDiamond(null);
		Hide();
	}
	public void OnBuyCoin() {
		Debug.Log("-------------------------------------------------- PopupGacha.OnBuyCoin()");
		// Opens the coin exchange menu, then closes this popup.
		UIManager.OpenMenuExchangeCoin();
		Hide();
	}

	//---------------------------------------
	// 汎用的に利用可能な public メソッド
	// ここまで
	//---------------------------------------
	#endregion
}
