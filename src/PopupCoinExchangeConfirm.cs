/*
 * Confirms a single diamond-to-coin exchange and runs it. Init reads the offer id, price and coin
 * amount set by the exchange list. Yes starts a coroutine that sends the exchange and refreshes
 * user info until it succeeds. It then updates the header, hides the given objects and passes
 * before and after coin and diamond totals to the result view for its animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class PopupCoinExchangeConfirm : UIPopup
{
    [SerializeField] private NumberManager m_Price = null;
    [SerializeField] private NumberManager m_Coin = null;

    [SerializeField] private EffectButton m_BtnYes = null;
    [SerializeField] private EffectButton m_BtnNo = null;

    public GameObject[] m_HideObjectsOnSuccess = null;
    public CoinResult m_Result = null;

	string payment_id = "";

    public override void Init(Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
    {
        base.Init(_Data, _CallBackOnDone);

		// Init expects the "id", "price" and "num_get" keys, and the last two must parse as
		// integers.
		this.payment_id = _Data ["id"].ToString();

        this.m_Price.Value = int.Parse(_Data["price"].ToString());
        this.m_Coin.Value = int.Parse(_Data["num_get"].ToString());
    }

    protected override void OnInitialized()
    {
        if (m_Data == null)
        {
            Hide();
        }
    }

    public void OnOK()
    {
        Hide();
    }

    public void OnYES()
    {
        StartCoroutine(ExecBuy());
    }

    public void OnNO()
    {
        Hide();
    }

    private IEnumerator ExecBuy()
    {
        // Both buttons are disabled while the request runs, so the exchange cannot be sent twice.
        // They are enabled again only when the request fails.
        this.m_BtnYes.enabled = false;
        this.m_BtnNo.enabled = false;


        ApiData.UserInfo userInfo = UserDataManager.instance.Proxy.UserInfoData;

        // Totals are taken before the request so the result view can animate from them.
        int diamondBefore = userInfo.diamond + userInfo.free_diamond;
        int coinBefore = userInfo.coin;

		Debug.Log("-------------------------------------------------- PopupCoinExchangeConfirm.ExecBuy() --- payment_id : " + payment_id);

        int packetNumber = UserDataManager.instance.RequestExecExchangeByDiamond(payment_id);

        while (UserDataManager.instance.IsBusy){ yield return null; }

        if (!HTTP.PacketSuccession(packetNumber)){ this.m_BtnYes.enabled = true; this.m_BtnNo.enabled = true; yield break; }

		HTTPPacket packet = UserDataManager.instance.FetchUserInfo();

		// Same retry loop as elsewhere: wait while busy, retry on failure, and stop without
		// showing a result if the packet is forced.
		while (!packet.isSucceeded)
		{
			while (packet.isBusy) { yield return new WaitForSeconds(1); }

			yield return new WaitForEndOfFrame();

			if (packet.isForced) { yield break; }
			if (!packet.isSucceeded) { packet = UserDataManager.instance.FetchUserInfo(); }
		}

		UIManager.UpdateHeaderMenu();

        if (m_HideObjectsOnSuccess != null)
        {
            foreach (GameObject go in m_HideObjectsOnSuccess)
            {
                go.SetActive(false);
            }
        }

        // Reread after the refresh, so the after values reflect the server's totals.
        userInfo = UserDataManager.instance.Proxy.UserInfoData;

        int diamondAfter = userInfo.diamond + userInfo.free_diamond;
        int coinAfter = userInfo.coin;

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["Before"] = coinBefore;
        dict["After"] = coinAfter;
        dict["BeforeDia"] = diamondBefore;
        dict["AfterDia"] = diamondAfter;

        // 数値アニメ開始
        m_Result.Init(dict, null);

        // 表示
        m_Result.gameObject.SetActive(true);

        AudioManager.PlayEffect(AudioConstants.SE(SE.BUY_COIN));
    }
}
