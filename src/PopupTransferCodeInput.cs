/*
 * Lets a user enter a mail address and password to take over an existing account on this device.
 * OnClick_OK checks that both fields are non-blank, then runs FetchTransferDo. When the server
 * returns a user id, FetchTransferDo wipes the local user, saved preferences and asset cache,
 * recreates the user with the new ids, and reloads user info and characters before reporting back.
 * The callback then shows a success dialog that closes this popup, or reveals txtError with the
 * text FetchTransferDo chose.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupTransferCodeInput : UIPopup
{
    [SerializeField]
    private RectTransform btnBack;

    [SerializeField]
    private RectTransform btnOk;

    [SerializeField]
    private Text txtError;

    [SerializeField]
    private RectTransform txtClose;

    [SerializeField]
    private Text txt01;

    [SerializeField]
    private RectTransform txt02;

    [SerializeField]
    private RectTransform txt03;

    [SerializeField]
    private InputField InputMail;

    [SerializeField]
    private Text InputMailCaution;

    [SerializeField]
    private InputField InputPass;

    [SerializeField]
    private Text InputPassCaution;

    [SerializeField]
    private RectTransform background;

    private float centerPositionX_btnBack = -143f;

    public float MinHeight = 300;

    private string textSuccess = "無事引き継ぎが行われました\n引き続き\n「モブサイコ100～サイキックパズル～」\nをお楽しみください";
    private string errorText1 = "コードが一致しません";
    private string errorText2 = "現在利用中のユーザーです";

    public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
    {
        base.Init(_Data, _CallBackOnDone);
        // The popup starts with the error line hidden and both input fields shown.
        txtError.gameObject.SetActive(false);
        txt03.gameObject.SetActive(true);
        txt02.gameObject.SetActive(true);
        InputMail.gameObject.SetActive(true);
        InputPass.gameObject.SetActive(true);
    }

    public void OnClick_OK()
    {
        string mail = InputMail.text;
        string pass = InputPass.text;
        Debug.Log("***** inputMail : " + mail);
        InputMailCaution.text = string.Empty;
        InputPassCaution.text = string.Empty;

        // Trim makes whitespace-only input count as blank, and both warnings can appear at once.
        // The untrimmed texts are what gets sent.
        if (string.IsNullOrEmpty(mail.Trim()) || string.IsNullOrEmpty(pass.Trim()))
        {
            if (string.IsNullOrEmpty(mail.Trim()))
            {
                InputMailCaution.text = "メールアドレスを入力してください";
            }
            if (string.IsNullOrEmpty(pass.Trim()))
            {
                InputPassCaution.text = "パスワードを入力してください";
            }
        }
        else
        {
            // Hides any earlier error before the new request.
            txtError.gameObject.SetActive(false);
            StartCoroutine(FetchTransferDo((isSuccess) =>
            {
                if (isSuccess)
                {
                    // The popup closes only after the success dialog is dismissed.
                    Helper.ShowPopupCommon("データ引き継ぎ", textSuccess, () =>
                    {
                        this.Hide();
                    });
                }
                else
                {
                    txtError.gameObject.SetActive(true);
                }
            }, mail, pass));
        }
    }

    public void OnClick_Back()
    {
        this.Hide();
    }


    protected override void OnFinal()
    {
        base.OnFinal();
    }

    private IEnumerator FetchTransferDo(BoolParameterDel onServerCallback, string inputMail, string inputPass)
    {
        // Sends the request and yields once per frame until ApiDataManager is idle.
        int packetNumber = ApiDataManager.instance.RequestTransferDoVer2(inputMail, inputPass);
        while (ApiDataManager.instance.IsBusy)
        {
            yield return null;
        }
        // On a failed packet the error text is cleared, so the error line the callback reveals is
        // empty.
        if (!HTTP.PacketSuccession(packetNumber))
        {
            txtError.text = string.Empty;
            if (onServerCallback != null)
                onServerCallback(false);
            yield break;
        }

        ApiData.TransferDo transferDo = (ApiData.TransferDo)ApiDataManager.instance.GetApiData(ApiDataEnum.TRANSFER_DO);

        // Success means the server returned a non-empty user_id. IsSamePhone only selects which
        // failure message to show.
        bool isSccuess = string.IsNullOrEmpty(transferDo.user_id) ? false : true;
        if (isSccuess)
        {
            // The device UUID and crypt id are read before the wipe and written back afterwards.
            // They survive DeleteUser and PlayerPrefs.DeleteAll, while everything else tied to the
            // old user is dropped.
            string uuid = CryptographicProtection.GetUUId();
            string crypt = CryptographicProtection.GetCryptId();
            CryptographicProtection.DeleteUser();
            PlayerPrefs.DeleteAll();
            Caching.CleanCache();
            CryptographicProtection.SetUUId(uuid);
            CryptographicProtection.CreateUser(transferDo.user_id, crypt, transferDo.miladex_user_id);
            UserDataManager.instance.Reset();
            // These writes must come after DeleteAll or they would be erased. They let
            // PopupTransferCode open on its info panel with the transferred account.
            PlayerPrefs.SetString(PopupTransferCode.SAVE_TOKEN_MAIL, transferDo.account_info.acount);
            PlayerPrefs.SetString(PopupTransferCode.SAVE_TOKEN_PASS, transferDo.account_info.password);
            // Retries until user info loads. Each round waits in one-second steps while the packet
            // is busy, then one frame; a forced packet ends the coroutine at once without calling
            // onServerCallback.
            HTTPPacket packet = UserDataManager.instance.FetchUserInfo();
            while (!packet.isSucceeded)
            {
                while (packet.isBusy)
                {
                    yield return new WaitForSeconds(1f);
                }
                yield return new WaitForEndOfFrame();
                if (packet.isForced)
                {
                    yield break;
                }
                if (!packet.isSucceeded)
                {
                    packet = UserDataManager.instance.FetchUserInfo();
                }
            }
            // Characters are fetched only after user info has succeeded, with the same retry and
            // forced-exit rule.
            packet = UserDataManager.instance.FetchUserCharacters(false);
            while (!packet.isSucceeded)
            {
                while (packet.isBusy)
                {
                    yield return new WaitForSeconds(1f);
                }
                yield return new WaitForEndOfFrame();
                if (packet.isForced)
                {
                    yield break;
                }
                if (!packet.isSucceeded)
                {
                    packet = UserDataManager.instance.FetchUserCharacters(false);
                }
            }
        }
        else if (!transferDo.IsSamePhone)
        {
            // IsSamePhone false gives the code-mismatch text; true gives the account-in-use text.
            txtError.text = errorText1;
        }
        else
        {
            txtError.text = errorText2;
        }

        // Reached after success and after a server-side failure; the callback receives the success
        // flag.
        if (onServerCallback != null)
            onServerCallback(isSccuess);
    }
}
