/*
 * Manages the account-transfer popup: it registers a mail address and password with the server,
 * shows them back with the password masked, and lets the user change either one. Init picks the
 * info panel or the input panel from the values saved in PlayerPrefs, and m_Step records which
 * panel is up so OnClick_Ok knows what to validate. CheckString turns each field into a warning
 * text, which is empty when the field is valid. OnClick_Ok starts one of three coroutines only
 * when every warning is empty. Each coroutine waits for its ApiDataManager request and, on a true
 * result, updates the cached and saved values and returns to the info panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ApiData;

public class PopupTransferCode : UIPopup
{
    /// <summary>
    /// The panel currently shown; OnClick_Ok switches on it. CHANGE_MAIL and CHANGE_PASS have the
    /// values 2 and 3, the same numbers OnChange receives.
    /// </summary>
    enum MenuTransfar
    {
        INFO,
        INPUT,
        CHANGE_MAIL,
        CHANGE_PASS
    };

    /// <summary>
    /// CheckString relies on this declaration order. It treats every value up to MAIL_NEW as a mail
    /// field and every value from PASS_OLD on as a password field, so reordering or inserting
    /// members changes which blank-field message appears.
    /// </summary>
    enum TypeCheckTransfar
    {
        MAIL,
        MAIL_OLD,
        MAIL_NEW,
        PASS_OLD,
        PASS1,
        PASS2
    };

    /// <summary>
    /// PlayerPrefs keys for the registered mail and password. They are public because
    /// PopupTransferCodeInput writes them after a successful transfer, so this popup then opens on
    /// its info panel.
    /// </summary>
    public const string SAVE_TOKEN_MAIL = "Transfar_Mail";
    public const string SAVE_TOKEN_PASS = "Transfar_Pass";
    /// <summary>
    /// Allowed password length, inclusive: CheckString rejects a new password shorter than 6 or
    /// longer than 12 characters.
    /// </summary>
    const int MIN_PASS = 6;
    const int MAX_PASS = 12;
    /// <summary>
    /// Number of leading password characters TransfarPass leaves visible. It must not exceed
    /// MIN_PASS, because Substring(0, DRAW_PASS) runs only after the length has been checked
    /// against MIN_PASS.
    /// </summary>
    const int DRAW_PASS = 4;

    //-----
    [SerializeField] GameObject m_ObjInfo;
    [SerializeField] GameObject m_ObjInput;
    [SerializeField] GameObject m_ObjChangeMail;
    [SerializeField] GameObject m_ObjChangePass;

    [SerializeField] Text m_TxtInfoMail;
    [SerializeField] Text m_TxtInfoPass;

    [SerializeField] InputField m_InputMail;
    [SerializeField] InputField m_InputPass1;
    [SerializeField] InputField m_InputPass2;
    [SerializeField] Text m_TxtInputMailCaution;
    [SerializeField] Text m_TxtInputPass1Caution;
    [SerializeField] Text m_TxtInputPass2Caution;

    [SerializeField] InputField m_ChangeMailOld;
    [SerializeField] InputField m_ChangeMailNew;
    [SerializeField] Text m_TxtInputMailOldCaution;
    [SerializeField] Text m_TxtInputMailNewCaution;

    [SerializeField] InputField m_ChangePassOld;
    [SerializeField] InputField m_ChangePass1;
    [SerializeField] InputField m_ChangePass2;
    [SerializeField] Text m_TxtChangePassOldCaution;
    [SerializeField] Text m_TxtChangePass1Caution;
    [SerializeField] Text m_TxtChangePass2Caution;

    TransferInfo transferInfo;
    /// <summary>
    /// The active panel. Init, OnChange and each coroutine's success branch set it; OnClick_Ok
    /// reads it.
    /// </summary>
    MenuTransfar m_Step;

    /// <summary>
    /// Mail and password as last loaded from PlayerPrefs or confirmed by the server. CheckString
    /// compares input against them, and TransfarPass masks m_TxtPass for display.
    /// </summary>
    string m_TxtMail = string.Empty;
    string m_TxtPass = string.Empty;

    public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
    {
        base.Init(_Data, _CallBackOnDone);
        //SaveToken
        m_TxtMail = PlayerPrefs.GetString(SAVE_TOKEN_MAIL, string.Empty);
        m_TxtPass = PlayerPrefs.GetString(SAVE_TOKEN_PASS, string.Empty);
        Debug.Log("***** m_TxtMail : " + m_TxtMail + " / m_TxtPass saved : " + !string.IsNullOrEmpty(m_TxtPass));
        //Save情報が無ければINPUT
        if (!string.IsNullOrEmpty(m_TxtPass))
        {
            // Only the saved password decides the panel. With one present, the info panel shows
            // the saved mail and the masked password; a saved mail with no password still leads to
            // the input panel.
            m_Step = MenuTransfar.INFO;
            m_TxtInfoMail.text = m_TxtMail;
            m_TxtInfoPass.text = TransfarPass(m_TxtPass);
            m_ObjInfo.SetActive(true);
        }
        else
        {
            // No saved password: start on the registration form with every warning cleared.
            m_Step = MenuTransfar.INPUT;
            m_TxtInputMailCaution.text = string.Empty;
            m_TxtInputPass1Caution.text = string.Empty;
            m_TxtInputPass2Caution.text = string.Empty;
            m_ObjInput.SetActive(true);
        }
    }

    //TransferInfo(表示=>入力=>表示)
    public void OnClick_Ok()
    {
        // Each form case writes the warnings for its fields and calls the server only if all of
        // them are empty. On INFO the button just closes the popup.
        switch (m_Step)
        {
            case MenuTransfar.INFO:
                Hide();
                break;

            case MenuTransfar.INPUT:
                m_TxtInputMailCaution.text = string.Empty;
                m_TxtInputPass1Caution.text = string.Empty;
                m_TxtInputPass2Caution.text = string.Empty;
                m_TxtInputMailCaution.text = CheckString(TypeCheckTransfar.MAIL, m_InputMail.text);
                m_TxtInputPass1Caution.text = CheckString(TypeCheckTransfar.PASS1, m_InputPass1.text);
                // The confirmation check gets both password fields and only compares them, so a
                // length problem is reported once, under the first field.
                m_TxtInputPass2Caution.text = CheckString(TypeCheckTransfar.PASS2, m_InputPass1.text, m_InputPass2.text);
                // If any warning is set, it stays on screen and no request is sent.
                if (string.IsNullOrEmpty(m_TxtInputMailCaution.text) && string.IsNullOrEmpty(m_TxtInputPass1Caution.text) && string.IsNullOrEmpty(m_TxtInputPass2Caution.text))
                {
                    StartCoroutine(this.TransferAccountCreate());
                }
                break;

            case MenuTransfar.CHANGE_MAIL:
                // MAIL_OLD must equal the cached mail and MAIL_NEW must differ from it, so a new
                // address identical to the old one is refused before any request.
                m_TxtInputMailOldCaution.text = CheckString(TypeCheckTransfar.MAIL_OLD, m_ChangeMailOld.text);
                m_TxtInputMailNewCaution.text = CheckString(TypeCheckTransfar.MAIL_NEW, m_ChangeMailNew.text);
                if (string.IsNullOrEmpty(m_TxtInputMailOldCaution.text) && string.IsNullOrEmpty(m_TxtInputMailNewCaution.text))
                {
                    StartCoroutine(this.TransferAccountEdit());
                }
                else
                {
                    Debug.Log("!!!!! CHANGE_MAIL error.");
                }
                break;

            case MenuTransfar.CHANGE_PASS:
                // PASS_OLD must match the cached password; PASS1 must have a valid length and
                // differ from the cached password.
                m_TxtChangePassOldCaution.text = CheckString(TypeCheckTransfar.PASS_OLD, m_ChangePassOld.text);
                m_TxtChangePass1Caution.text = CheckString(TypeCheckTransfar.PASS1, m_ChangePass1.text);
                m_TxtChangePass2Caution.text = CheckString(TypeCheckTransfar.PASS2, m_ChangePass1.text, m_ChangePass2.text);
                if (string.IsNullOrEmpty(m_TxtChangePassOldCaution.text) && string.IsNullOrEmpty(m_TxtChangePass1Caution.text) && string.IsNullOrEmpty(m_TxtChangePass2Caution.text))
                {
                    StartCoroutine(this.TransferPasswordEdit());
                }
                else
                {
                    Debug.Log("!!!!! CHANGE_PASS error.");
                }
                break;
        }
    }

    //パスワードを"****"に変更
    string TransfarPass(string pass)
    {
        // Keeps the first DRAW_PASS characters and replaces each remaining one with '*'. For
        // example, an 8-character password "secret99" becomes "secr****". Passwords shorter than
        // MIN_PASS give an empty string instead of a partial mask.
        if (MIN_PASS <= pass.Length)
        {
            string pass_new = string.Empty;
            pass_new = pass.Substring(0, DRAW_PASS);
            Debug.Log("*** pass_new 4 : " + pass_new);

            // The length is at least MIN_PASS here, so this count is at least two; a six-character
            // password gets two stars.
            if (0 < (pass.Length - DRAW_PASS))
            {
                for (int ii = 0; ii < (pass.Length - DRAW_PASS); ii++)
                {
                    pass_new += "*";
                }
            }
            Debug.Log("*** pass_new finish : " + pass_new);

            return pass_new;
        }
        else
        {
            return string.Empty;
        }
    }

    //各問い合わせページへの遷移ボタン
    public void OnInquiry()
    {
        // Builds the contact page address from the value returned by
        // CryptographicProtection.GetJalvoNia and opens it outside the app with
        // Application.OpenURL.
        string jalvoNia = CryptographicProtection.GetJalvoNia();
        string url = GlobalSettings.ContactPage(jalvoNia);
        Debug.Log("------------------------------ OnInquiry() --- jalvoNia : " + jalvoNia + " / url : " + url);
        Application.OpenURL(url);
    }

    //メールアドレス編集/パスワード編集
    public void OnChange(int index)
    {
        //mail"2", pass"3"
        if (2 == index)
        {
            // Index 2 opens the mail change form with both fields emptied. Any index other than 2
            // or 3 leaves the panel unchanged.
            m_ChangeMailOld.text = string.Empty;
            m_ChangeMailNew.text = string.Empty;

            m_Step = MenuTransfar.CHANGE_MAIL;
            m_ObjInfo.SetActive(false);
            m_ObjChangeMail.SetActive(true);
        }
        else if (3 == index)
        {
            // Index 3 opens the password change form with all three fields emptied, so earlier
            // input is not carried over.
            m_ChangePassOld.text = string.Empty;
            m_ChangePass1.text = string.Empty;
            m_ChangePass2.text = string.Empty;

            m_Step = MenuTransfar.CHANGE_PASS;
            m_ObjInfo.SetActive(false);
            m_ObjChangePass.SetActive(true);
        }
    }


    //入力エラーチェック
    string CheckString(TypeCheckTransfar type, string str1, string str2 = "")
    {
        // Returns the first warning that applies, or an empty string when the field passes;
        // callers treat empty as valid. The checks run in a fixed order, so a blank field always
        // gets the blank-field message before any length or match rule.
        Debug.Log("---------- PopupTransferCode.CheckString(type : " + type + ")");
        string caution = string.Empty;

        // By enum order, MAIL, MAIL_OLD and MAIL_NEW fall in this range.
        if (TypeCheckTransfar.MAIL_NEW >= type && string.IsNullOrEmpty(str1))
        {
            Debug.Log("!!! mail blank !!!");
            caution = "メールアドレスを入力してください";
            return caution;
        }
        // PASS_OLD, PASS1 and PASS2 fall in this range. For PASS2, str1 is the first password
        // field, so a blank first field is also reported under the confirmation.
        if (TypeCheckTransfar.PASS_OLD <= type && string.IsNullOrEmpty(str1))
        {
            Debug.Log("*** m_InputPass blank.");
            caution = "パスワードを入力してください";
            return caution;
        }
        if (TypeCheckTransfar.PASS1 == type)
        {
            // The length rule applies only to PASS1, the new password; the old password is only
            // compared against the cached one.
            if (str1.Length < MIN_PASS || MAX_PASS < str1.Length)
            {
                Debug.Log("*** m_InputPass1 length : " + str1.Length);
                caution = "パスワードは6～12文字で設定してください";
                return caution;
            }
        }
        if (TypeCheckTransfar.PASS2 == type)
        {
            // C# string equality is ordinal, so any difference in case or whitespace counts as a
            // mismatch.
            if (str1 != str2)
            {
                Debug.Log("*** pass confirm mismatch.");
                caution = "1回目の入力内容と一致しません";
                return caution;
            }
        }
        if (TypeCheckTransfar.MAIL_OLD == type)
        {
            if (str1 != m_TxtMail)
            {
                Debug.Log("*** old mail : " + m_TxtMail + " / input : " + str1);
                caution = "登録済のメールアドレスと一致しません";
                return caution;
            }
        }
        Debug.Log("*** new mail : " + m_TxtMail);
        // A new mail equal to the current one is refused, so a successful change always alters the
        // address.
        if (TypeCheckTransfar.MAIL_NEW == type)
        {
            if (str1 == m_TxtMail)
            {
                Debug.Log("*** new mail : " + m_TxtMail + " / input : " + str1);
                caution = "新しいメールアドレスを入力してください";
                return caution;
            }
        }
        if (TypeCheckTransfar.PASS_OLD == type)
        {
            if (str1 != m_TxtPass)
            {
                Debug.Log("*** old pass mismatch.");
                caution = "登録済のパスワードと一致しません";
                return caution;
            }
        }
        if (TypeCheckTransfar.PASS1 == type)
        {
            // Runs after the length rule, so a password of bad length that also matches the saved
            // one gets the length message. On the INPUT panel m_TxtPass is empty and blank input
            // has already returned, so this never fires there.
            if (str1 == m_TxtPass)
            {
                Debug.Log("*** input pass1 same as saved pass.");
                caution = "新しいパスワードを入力してください";
                return caution;
            }
        }
        return caution;
    }


    //引き継ぎコード発行
    private IEnumerator TransferAccountCreate()
    {
        // Shows the connection-wait indicator, sends the mail and both password fields, then
        // yields once per frame until ApiDataManager is no longer busy.
        UIManager.ConnectionWait(true);
        int packetNumber = ApiDataManager.instance.RequestTransferAccountCreate(m_InputMail.text, m_InputPass1.text, m_InputPass2.text);
        while (ApiDataManager.instance.IsBusy)
        {
            yield return null;
        }
        UIManager.ConnectionWait(false);

        // When the packet did not succeed, this method does nothing further and the form keeps its
        // input.
        if (HTTP.PacketSuccession(packetNumber))
        {
            TransferResult tr = (TransferResult)ApiDataManager.instance.GetApiData(ApiDataEnum.TRANSFER_RESULT);
            // On a true result the new values become the cached ones, are saved to PlayerPrefs,
            // and the info panel replaces the form with the mask recomputed from the new password.
            if (tr.result)
            {
                m_TxtMail = m_InputMail.text;
                m_TxtPass = m_InputPass1.text;

                m_TxtInfoMail.text = m_TxtMail;
                m_TxtInfoPass.text = TransfarPass(m_TxtPass);
                //Saveを"MAIL/PASS"
                PlayerPrefs.SetString(SAVE_TOKEN_MAIL, m_TxtMail);
                PlayerPrefs.SetString(SAVE_TOKEN_PASS, m_TxtPass);

                m_ObjInput.SetActive(false);
                m_ObjInfo.SetActive(true);
                m_Step = MenuTransfar.INFO;
            }
            else
            {
                // A false result shows a PopupCommon with the server's message and leaves the form
                // and m_Step unchanged, so the user can retry.
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["title"] = "引継コード登録エラー";
                dict["message"] = tr.result_message;
                dict["type"] = 0;
                UIManager.ShowPopup("PopupCommon", dict);
            }
        }
    }


    //メールアドレス変更
    private IEnumerator TransferAccountEdit()
    {
        UIManager.ConnectionWait(true);
        // The new address is passed first, then the old one.
        int packetNumber = ApiDataManager.instance.RequestTransferAccountEdit(m_ChangeMailNew.text, m_ChangeMailOld.text);
        while (ApiDataManager.instance.IsBusy)
        {
            yield return null;
        }
        UIManager.ConnectionWait(false);

        if (HTTP.PacketSuccession(packetNumber))
        {
            TransferResult tr = (TransferResult)ApiDataManager.instance.GetApiData(ApiDataEnum.TRANSFER_RESULT);
            if (tr.result)
            {
                // Only the mail is replaced and saved; the password display is rebuilt from the
                // unchanged cached value.
                m_TxtMail = m_ChangeMailNew.text;
                PlayerPrefs.SetString(SAVE_TOKEN_MAIL, m_TxtMail);

                m_TxtInfoMail.text = m_TxtMail;
                m_TxtInfoPass.text = TransfarPass(m_TxtPass);
                m_ObjChangeMail.SetActive(false);
                m_ObjInfo.SetActive(true);
                m_Step = MenuTransfar.INFO;
            }
            else
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["title"] = "メールアドレス変更エラー";
                dict["message"] = tr.result_message;
                dict["type"] = 0;
                UIManager.ShowPopup("PopupCommon", dict);
            }
        }
    }


    //パスワード変更
    private IEnumerator TransferPasswordEdit()
    {
        UIManager.ConnectionWait(true);
        // Sends the new password, its confirmation, then the old password.
        int packetNumber = ApiDataManager.instance.RequestTransferPasswordEdit(m_ChangePass1.text, m_ChangePass2.text, m_ChangePassOld.text);
        while (ApiDataManager.instance.IsBusy)
        {
            yield return null;
        }
        UIManager.ConnectionWait(false);

        if (HTTP.PacketSuccession(packetNumber))
        {
            TransferResult tr = (TransferResult)ApiDataManager.instance.GetApiData(ApiDataEnum.TRANSFER_RESULT);
            if (tr.result)
            {
                // Only the password is replaced and saved, and the masked text on the info panel
                // is rebuilt from it.
                m_TxtPass = m_ChangePass1.text;
                PlayerPrefs.SetString(SAVE_TOKEN_PASS, m_TxtPass);

                m_TxtInfoMail.text = m_TxtMail;
                m_TxtInfoPass.text = TransfarPass(m_TxtPass);
                m_ObjChangePass.SetActive(false);
                m_ObjInfo.SetActive(true);
                m_Step = MenuTransfar.INFO;
            }
            else
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["title"] = "パスワード変更エラー";
                dict["message"] = tr.result_message;
                dict["type"] = 0;
                UIManager.ShowPopup("PopupCommon", dict);
            }
        }
    }
}
