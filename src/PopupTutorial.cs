/*
 * Shows tutorial pages loaded as prefabs one at a time, with a Next button until the last page and
 * an OK button on it. The static Show methods load the prefabs, wire the transfer-code page, and
 * open the popup with the page list in its data. Init parents the pages and shows the first.
 * IsOpen is set before the popup opens and cleared in OnFinal, which also destroys the pages.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class PopupTutorial : UIPopup
{
    /// <summary>
    /// True from Show until OnFinal runs.
    /// </summary>
    public static bool IsOpen { get; private set; }

    [SerializeField]
    GameObject btnOK, btnNext;

    [SerializeField]
    RectTransform pagesTransform;

    List<GameObject> pages = new List<GameObject>();
    int nowPage;

    bool isCanCloseAnytime;

    /// <summary>
    /// Label of the transfer-code page; it is static because the static OnCopy reads it.
    /// </summary>
    static Text m_ID;
    static UnityAction pi;

    public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
    {
        base.Init(_Data, _CallBackOnDone);
        pages = Helper.GetFromDic<List<GameObject>>(_Data, "pages");
        isCanCloseAnytime = Helper.GetFromDic<bool>(_Data, "isCanCloseAnytime");

        foreach (GameObject page in pages)
            page.transform.SetParent(pagesTransform);

        // Starting at -1 makes ChangeToNextPage hide nothing and show page 0.
        nowPage = -1;
        this.ChangeToNextPage();
    }

    public void OnClick_Next()
    {
        this.ChangeToNextPage();
    }

    public void OnClick_OK()
    {
        base.Hide();
    }

    public override void Hide()
    {
        // Refuses to close until the OK button is active, which happens only on the last page.
        // OnClick_OK goes through base.Hide directly.
        if (!btnOK.activeSelf)
            return;

        base.Hide();
    }

    protected override void OnFinal()
    {
        // The popup owns the page instances and destroys each of them when it finishes.
        for (int ii = 0; ii < pages.Count; ii++)
        {
            Destroy(pages[ii]);
            pages[ii] = null;
        }

        pages.Clear();
        pages = null;

        base.OnFinal();
        IsOpen = false;
    }

    void ChangeToNextPage()
    {
        // Hides the current page only when the index is valid; at -1 nothing is hidden.
        if (nowPage < pages.Count && nowPage >= 0 && pages[nowPage] != null)
            pages[nowPage].SetActive(false);

        nowPage++;
        if (pages.Count > nowPage && pages[nowPage] != null)
        {
            // Each page is placed at the container origin with unit scale before it is shown.
            pages[nowPage].transform.SetParent(pagesTransform);
            pages[nowPage].transform.localPosition = Vector3.zero;
            pages[nowPage].transform.localScale = Vector3.one;
            pages[nowPage].gameObject.SetActive(true);
        }

        // With three pages, indexes 0 and 1 show Next and index 2 shows OK.
        if (nowPage == pages.Count - 1)
        {
            //ここにきたら最後のページ
            btnOK.SetActive(true);
            btnNext.SetActive(false);
        }
        else
        {
            btnOK.SetActive(false);
            btnNext.SetActive(true);
        }
    }

    public static void Show(NoParameterDel onClose, params int[] pageIndexs)
    {
        // This overload passes false for isCanCloseAnytime.
        Show(false, onClose, pageIndexs);
    }

    public static void Show(bool isCanCloseAnytime, NoParameterDel onClose, params int[] pageIndexs)
    {
        // Without page indexes nothing is loaded, IsOpen stays unchanged and onClose is never
        // called.
        if (pageIndexs == null || pageIndexs.Length == 0)
            return;

        #region pageのPrefab生成
        string strPage = "Prefabs/UI/TutorialPages/tutorialPage";
        List<GameObject> pages = new List<GameObject>();
        foreach (int i in pageIndexs)
        {
            // The prefab path is the base path plus the index, so index 3 loads tutorialPage3.
            // Missing prefabs are logged and skipped, so the popup can show fewer pages than
            // requested.
            GameObject page = ResourceManager.LoadPrefab(strPage + i);
            if (page != null)
            {
                // Page 17 gets the user's transfer code in its ID/lblId label and a copy button
                // bound to OnCopy.
                if (i == 17)
                {
                    {
                        if (page.transform.FindChild("ID") && page.transform.FindChild("ID"))
                        {
                            m_ID = page.transform.FindChild("ID/lblId").GetComponent<Text>();
                            m_ID.text = UserDataManager.instance.Proxy.UserInfoData.transfer_code;

                            page.transform.FindChild("ID/btnCopy").GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(() => { OnCopy(); });
                        }
                    }
                }
                // Pages stay inactive until ChangeToNextPage shows them.
                page.SetActive(false);
                pages.Add(page);
            }
            else
            {
                Debug.LogError("PopupTutorial error  : page not exist ...<" + strPage + i + "> ...");
            }
        }
        #endregion

        #region Popup表示
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["pages"] = pages;
        data["isCanCloseAnytime"] = isCanCloseAnytime;

        // Set before ShowPopup, so the flag is already true while the popup opens.
        IsOpen = true;

        PopupTutorial popup = UIManager.ShowPopup("PopupTutorial", data, (object _result) =>
            {
                // onClose becomes the popup's done callback and is called only if not null.
                if (onClose != null)
                    onClose();
            }) as PopupTutorial;
        #endregion
    }

    public static void OnCopy()
    {
        // Copies whatever text the most recently wired page-17 label holds.
        Clipboard.Copy(m_ID.text);
    }
}
