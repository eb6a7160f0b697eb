/*
 * Runs the master and rookie list screen. Awake hands OnStart to the scene base. OnStart refreshes
 * the header, registers the list's click callbacks, then fetches the relations and sorts them into
 * master or rookie rows before marking the scene READY. A cancel goes from a confirm popup through
 * SendTrainingCancel to TrainingCanselDo, which sends the request, clears and re-initializes the
 * list, refetches it and reports completion. Closing the offer popup triggers the same clear, init
 * and refetch sequence.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// 師弟システム
/// </summary>
public class Training : SceneBase
{
    /// <summary>
    /// 師匠弟子のリストがある周辺のオブジェクト
    /// </summary>
    [SerializeField] private TrainingList TrainingList;

    private void Awake()
    {
        // Only creates the enumerator; none of OnStart runs until something iterates it.
        this.m_SceneStart = OnStart();
    }

    /// <summary>
    /// 画面の初期化 
    /// </summary>
    private IEnumerator OnStart()
    {
        UIManager.UpdateHeaderMenu();
        UIManager.DrawShareMenu(true, true, true);

        yield return new WaitForSeconds(0.1f);
        this.InitTrainingList();

        // READY is set only after the fetch coroutine ends, including when it stops early on an
        // error or a null list.
        yield return StartCoroutine(this.FetchMasterAndRookie());

        this.m_State = SCENE_STATE.READY;
    }

    /// <summary>
    /// 師匠・弟子一覧の取得
    /// </summary>
    private IEnumerator FetchMasterAndRookie()
    {
        var newDatas = new List<TrainingMasterAndRookieListItemData>();
        int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestMasterAndRookie();
        // Polls the manager's busy flag every 0.3 s. It then waits for the end of the frame before
        // checking this packet's result by its number.
        while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
        {
            yield return new WaitForSeconds(0.3f);
        }
        yield return new WaitForEndOfFrame();
        if (!HTTP.PacketSuccession(packetNumber))
        {
            // On failure the list stays empty and the limit text is not updated.
            Debug.LogError("Error");
            yield break;
        }
        List<ApiData.TrainingRelationList> serverData = StaticMonoBehaviour<UserDataManager>.instance.Proxy.MasterAndRookieList;
        if (null == serverData) yield break;

        newDatas = this.ToTrainingListItemData(serverData);

        for (int i = 0; i < newDatas.Count; i++)
        {
            // An entry flagged as both master and rookie goes only to the master list; an entry
            // with neither flag is dropped.
            if (newDatas[i].TrainingRelationList.is_master == true)
            {
                this.TrainingList.AddMasterData(newDatas[i]);
            }
            else if (newDatas[i].TrainingRelationList.is_rookie == true)
            {
                this.TrainingList.AddRookieData(newDatas[i]);
            }
        }

        // Called after all rows are added, once per fetch.
        this.TrainingList.SetLimitRookieText();
    }

    private List<TrainingMasterAndRookieListItemData> ToTrainingListItemData(List<ApiData.TrainingRelationList> list)
    {
        var newDatas = new List<TrainingMasterAndRookieListItemData>();
        foreach (var item in list)
        {
            // One wrapper per server entry, in the server's order.
            newDatas.Add(new TrainingMasterAndRookieListItemData(item));
        }
        return newDatas;
    }

    /// <summary>
    /// 師匠・弟子一覧初期化
    /// </summary>
    private void InitTrainingList()
    {
        // Re-registered after every ResetTrainingList, so the rebuilt list keeps both callbacks.
        this.TrainingList.Init(this.OnClickItem, this.OnClickButtonCancel);
    }

    /// <summary>
    /// オファーボタンを押した時
    /// </summary>
    public void OnClickOffer()
    {
        UIManager.ShowPopup("PopupTrainingOfferList", null, param =>
        {
            // Runs whenever the popup calls back, whatever param holds, and rebuilds the list from
            // the server.
            this.StartCoroutine(this.ResetMasterAndRookieList());
        });
    }

    /// <summary>
    /// 師弟システムの説明ページを見る
    /// </summary>
    public void OnTrainingRule()
    {
        // TrainingRulePage appends os_kind to this id.
        var cid = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.crypted_user_id;
        var url = GlobalSettings.TrainingRulePage(cid);

        var data = new Dictionary<string, object>();
        data["title"] = "師弟システムとは";
        data["url"] = url;
        UIManager.ShowPopup("PopupWebview", data);
    }

    public void SendTrainingCancel(Dictionary<string, object> data, int friendId)
    {
        if (data != null)
        {
            // Proceeds only when "confirm" is present and true; a null dictionary, a missing key
            // or false does nothing. The cast throws if the value is not a bool.
            if (data.ContainsKey("confirm") && (bool)data["confirm"])
            {
                this.StartCoroutine(this.TrainingCanselDo(friendId));
            }
        }
    }

    private IEnumerator TrainingCanselDo(int friendId)
    {
        int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.TrainingRequestCancel(friendId);
        while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
        {
            yield return null;
        }

        // On failure the old list stays on screen and no popup is shown.
        if (!HTTP.PacketSuccession(packetNumber))
        {
            yield break;
        }

        // ほんとはここに画面のリセット処理が入るとよいが
        // ローディングが入るので、初期化のみにしておく
        this.TrainingList.ResetTrainingList();
        this.InitTrainingList();

        // The completion popup appears only after the refetch has finished.
        yield return StartCoroutine(this.FetchMasterAndRookie());

        var dict = new Dictionary<string, object>();
        dict["title"] = "フレンド解除";
        dict["message"] = "フレンドの解除が完了しました";
        dict["type"] = 0;
        UIManager.ShowPopup("PopupCommon", dict);
    }

    /// <summary>
    /// リストの要素を押した時にマスター情報ダイアログ呼び出し
    /// </summary>
    private void OnClickItem(TrainingMasterAndRookieListItem item)
    {
        var itemData = item.Data.TrainingRelationList;

        var data = new Dictionary<string, object>();
        data["friendData"] = itemData;
        UIManager.ShowPopup("PopupTrainingAchivement", data);
    }

    private void OnClickButtonCancel(TrainingMasterAndRookieListItem item)
    {
        var itemData = item.Data.TrainingRelationList;

        var data = new Dictionary<string, object>();
        data["title"] = "師弟関係解除";
        data["message"] = "師弟関係を解除しますが\r\n本当によろしいですか？";
        data["type"] = 1;
        UIManager.ShowPopup("PopupCommon", data, d =>
        {
            // friend_id comes from the clicked row. A null d casts to null, which
            // SendTrainingCancel ignores.
            this.SendTrainingCancel((Dictionary<string, object>)d, itemData.friend_id);
        });
    }

    /// <summary>
    /// 師匠・弟子リストの更新
    /// </summary>
    private IEnumerator ResetMasterAndRookieList()
    {
        // Clears first and re-initializes before fetching, so the new rows are not appended to the
        // old ones.
        this.TrainingList.ResetTrainingList();
        InitTrainingList();

        yield return StartCoroutine(this.FetchMasterAndRookie());
    }
}
