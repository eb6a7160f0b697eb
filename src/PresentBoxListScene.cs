/*
 * Shows the present box. It instantiates the PresentBoxList widget, fetches presents from the
 * server into pDatas keyed by present id, and hands that dictionary to the widget. Receiving one
 * present or all presents sends a request through UserDataManager. The shared ReceivePresent
 * coroutine then waits out the busy flag, checks the packet and reads the PRESENT_RECEIVE results.
 * It calls the caller's callback and then refetches user info, plus owned characters when a
 * character was obtained. The callbacks in GetAllNotGetPresent and GetOneNotGetPresent mark
 * matching entries in pDatas as RECEIVED, so the shared dictionary reflects what was taken.
 * GetTestDatas builds random sample entries without any server call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ApiData;
using UnityEngine;

/// <summary
/// プレゼントボックスを一覧表示するシーン
/// </summary
/// <remarks>
/// プレゼントボックスをサーバから取得し、
/// 一覧化して表示する
/// オブジェクトの生成、削除、リスト操作などは
/// 処理が重いので
/// ページングなど工夫をする必要がある
/// </remarks>
public class PresentBoxListScene : SceneBase
{
    /// <summary
    /// プレゼントボックスリストｵﾌﾞｼﾞｪｸﾄ
    /// </summary
    private PresentBoxList presentBoxList;

    /// <summary
    /// サーバから受け取ったPresent情報を格納
    /// </summary
    private Dictionary<int, PresentBoxListItemData> pDatas = new Dictionary<int, PresentBoxListItemData>();

    private void Awake()
    {
        m_SceneStart = OnStart();
    }
    private IEnumerator OnStart()
    {
        UIManager.DrawShareMenu(true, true, true);
        // The prefab is parented under this scene, and its local position and scale are reset so
        // it sits at the scene origin at unit scale.
        presentBoxList = ResourceManager.LoadPrefab("Prefabs/UI/PresentBoxList").GetComponent<PresentBoxList>();
        presentBoxList.transform.SetParent(transform);
        presentBoxList.transform.localPosition = Vector3.zero;
        presentBoxList.transform.localScale = Vector3.one;

        // The dictionary is replaced on each start; the field initializer's instance is discarded.
        pDatas = new Dictionary<int, PresentBoxListItemData>();
        //プレゼントリストを取得する
        StartCoroutine(GetPresentListFromServer(false, () =>
        {
            //取得したアイテムの情報
            presentBoxList.SetIconSprite(pDatas);
            //取得した情報を元にリストの内容を更新
            presentBoxList.Init(ref pDatas, this);
        }));
        // READY is set right after the fetch coroutine starts, so the scene can be ready before
        // the callback fills the list.
        m_State = SCENE_STATE.READY;
        yield return null;
    }

    public void BackToMenu()
    {
        // Navigation is ignored while a UserDataManager request is in flight.
        if (StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
        {
            return;
        }
        SceneDirector.instance.NextScene(Scenes.MAIN);
    }

    /// <summary
    /// プレゼントボックスにある全アイテムを受取
    /// </summary
    /// <param name="onServerCallback">
    /// プレゼント受け取り後に呼ばれるコールバック関数。
    /// ここで受け取ったプレゼント情報でリストの内容を書き換え可能。
    /// </param
    public void GetAllNotGetPresent(PresentGetCallbackDel onServerCallback)
    {
        //プレゼント一括受し取り処理
        ReceiveAllPresent((isSuccess, prResult) =>
        {
            // ReceivePresent passes a null result only when the packet failed, so the caller gets
            // (false, null) and no popup is shown.
            if (prResult == null)
            {
                onServerCallback(isSuccess, prResult);
                return;
            }
            //サーバから受け取ったIDとpDatasのIDを比較
            foreach (var pData in pDatas)
            {
                foreach (var pRes in prResult)
                {
                    // Every stored entry is compared with every result. Only entries still in HOLD
                    // whose id matches and whose result is true flip to RECEIVED. The cost grows
                    // with entries × results.
                    if (pData.Value.ID == pRes.id && pData.Value.PresentData.status == (int)PrssentReceiveStatus.HOLD)
                    {
                        if (pRes.result)
                        { //受け取りステータス更新
                            pData.Value.PresentData.status = (int)PrssentReceiveStatus.RECEIVED;
                        }
                    }
                }
            }

            //一括受け取り成功コールバック
            Dictionary<string, object> args = new Dictionary<string, object>();
            //ポップアップで使用する情報
            args["itemDatas"] = pDatas.Values.ToList();
            args["pReceives"] = prResult;
            // The popup receives every entry, not only the received ones, together with the raw
            // result list.
            UIManager.ShowPopup("PopupGetAllPresent", args);

            onServerCallback(isSuccess, prResult);
        });
    }

    /// <summary
    /// 1アイテムを受取
    /// </summary
    /// <remarks>
    /// サーバに1アイテムを受取するので受け取り前にそのアイテムが受け取り可能かを
    /// 判定してから受取処理を行う必要があります
    /// </remarks>
    /// <param name="itemData">
    /// 受取対象のアイテムデータ
    /// </param
    /// <param name="onServerCallback">
    /// <see cref="GetAllNotGetPresent"/>
    /// </param
    public void GetOneNotGetPresent(PresentBoxListItemData itemData, PresentGetCallbackDel onServerCallback)
    {
        //受け取りに必要な情報を取得
        if (itemData == null)
        {
            // A null item returns without calling the callback.
            return;
        }
        //プレゼント受取処理
        ReceiveOnePresent(itemData.ID, itemData.PresentData.kind, (isSuccess, prResult) =>
        {
            //受け取りステータス更新
            if (isSuccess)
            {
                itemData.PresentData.status = (int)PrssentReceiveStatus.RECEIVED;
            }
            // ReceivePresent calls back only when at least one result succeeded. If none
            // succeeded, this callback never runs and a common popup is shown instead.
            onServerCallback(isSuccess, prResult);
        });
    }

    public void GetPresentReceivedList(NoParameterDel onServerCallback)
    {
        // The received list is merged into the same pDatas by id. Nothing is cleared, so entries
        // already stored stay unless a fetched id overwrites them.
        StartCoroutine(GetPresentListFromServer(true, () =>
        {
            presentBoxList.SetIconSprite(pDatas);
            onServerCallback();
        }));
    }

    /// <summary
    /// サーバからプレゼント情報を取得して、
    /// そのデータを使って表示用データを作成する
    /// </summary
    /// <param name="onServerCallback">
    /// サーバとの通信成功時に呼ばれるコールバック。
    /// 主にPresentBoxListに対して処理を行うので、
    /// 引数に格納した表示用データにselfのメンバをくっつけて
    /// コールバック元に通知するため。
    /// </param
    /// <returns></returns
    private IEnumerator GetPresentListFromServer(bool isGetReceivedPresents, NoParameterDel onServerCallback)
    {
        //一旦全プレゼント取得
        int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestPresentDataList(0, 500, isGetReceivedPresents);

        // Waits frame by frame until UserDataManager is no longer busy, then checks the outcome
        // through the packet number.
        while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
        {
            yield return null;
        }

        // On failure the callback still runs with pDatas unchanged, so the list can still be
        // initialized.
        if (!HTTP.PacketSuccession(packetNumber))
        {
            if (onServerCallback != null)
            {
                onServerCallback();
            }
            yield break;
        }

        //表示用データに格納
        // 所持プレゼントを取得
        ApiDataEnum ad = ApiDataEnum.PRESENT_LIST;
        if (isGetReceivedPresents)
        {
            ad = ApiDataEnum.PRESENT_RECEIVED_LIST;
        }
        // The API data slot is chosen by the flag: the pending list by default, or the received
        // list when isGetReceivedPresents is true.
        List<PresentData> presentDatas = (List<PresentData>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ad);
        // プレゼントデータをかきこみ
        for (int i = presentDatas.Count - 1; i >= 0; --i)
        {
            var data = presentDatas[i];
            // Each present is stored under its id, which overwrites any entry with the same id;
            // entries the server no longer returns are not removed.
            pDatas[data.id] = new PresentBoxListItemData { PresentData = data };
        }

        if (onServerCallback != null)
        {
            onServerCallback();
        }
    }

    /// <summary
    /// 1つのプレゼントを受取る
    /// </summary
    /// <param name="presentID">
    /// 受取処理を行うプレゼントのID
    /// </param
    /// <param name="kind">
    /// 受取対象のプレゼントの種別
    /// </param
    /// <param name="onServerCallback">
    /// <see cref="GetAllNotGetPresent"/>
    /// </param
    private void ReceiveOnePresent(int presentID, int kind, PresentGetCallbackDel onServerCallback)
    {
        int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestReceiveOnePresent(presentID, kind);
        // Sends the single-receive request first, then leaves result handling to ReceivePresent
        // using that packet number.
        StartCoroutine(ReceivePresent(onServerCallback, packetNumber));
    }

    /// <summary
    /// 全プレゼント受取
    /// </summary
    /// <param name="onServerCallback">
    /// <see cref="GetAllNotGetPresent"/>
    /// </param
    private void ReceiveAllPresent(PresentGetCallbackDel onServerCallback)
    {
        int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestReceiveAllPresent();

        // Uses the same ReceivePresent path as the single receive, with the bulk request's packet
        // number.
        StartCoroutine(ReceivePresent(onServerCallback, packetNumber));
    }

    private IEnumerator ReceivePresent(PresentGetCallbackDel onServerCallback, int packetNumber)
    {
        // Waits out the busy flag before looking up this packet's outcome.
        while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
        {
            yield return null;
        }

        if (!HTTP.PacketSuccession(packetNumber))
        {
            if (onServerCallback != null)
            {
                // A failed packet reports (false, null) to the caller.
                onServerCallback(false, null);
            }
            yield break;
        }

        List<PresentReceive> presentReceives = (List<PresentReceive>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.PRESENT_RECEIVE);

        // A missing result list is treated as empty. CheckPresentReceive then finds no success and
        // shows the over-limit popup.
        if (presentReceives == null)
        {
            presentReceives = new List<PresentReceive>();
        }

        // nullのデータを取り除く
        for (int i = 0; i < presentReceives.Count; i++)
        {
            if (presentReceives[i] == null)
            {
                presentReceives.RemoveAt(i);
                // After RemoveAt shifts the remaining items left, i is decremented so the element
                // that moved into slot i is checked next.
                i--;
            }
        }

        //Presentの受け取り確認
        bool isReceiveSuccess = true;
        bool getCharacter = false;
        // The initial true is always overwritten by the out parameters.
        bool isSuccess = CheckPresentReceive(presentReceives, out isReceiveSuccess, out getCharacter);

        // Because isSuccess and isReceiveSuccess come from the same check, the callback runs only
        // when at least one present was received, and it always gets true.
        if ((isSuccess && onServerCallback != null))
        {
            //Statusの更新はコールバック先で行う前提の為、大量のプレゼントを受け取った場合はコールバック先において遅延がうまれる可能性がある。
            onServerCallback(isReceiveSuccess, presentReceives);
        }

        if (isReceiveSuccess)
        {
            HTTPPacket packet;
            // プレイヤー情報を取得
            packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserInfo();
            // Retry loop: while the packet is busy it waits in 1-second steps, then waits one end
            // of frame. It stops the whole coroutine if the packet is forced, and re-requests if
            // the packet did not succeed. It exits only on success or when forced.
            while (!packet.isSucceeded)
            {
                while (packet.isBusy)
                {
                    yield return new WaitForSeconds(1.0f);
                }
                yield return new WaitForEndOfFrame();
                if (packet.isForced)
                {
                    yield break;
                }
                if (!packet.isSucceeded)
                {
                    packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserInfo();
                }
            }
            // 所持キャラ設定
            if (getCharacter)
            {
                // Owned characters are refetched only when a result carried a character, using the
                // same retry pattern as user info.
                packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserCharacters(false);
                while (!packet.isSucceeded)
                {
                    while (packet.isBusy)
                    {
                        yield return new WaitForSeconds(1.0f);
                    }
                    yield return new WaitForEndOfFrame();
                    if (packet.isForced) yield break;
                    if (!packet.isSucceeded)
                    {
                        packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserCharacters(false);
                    }
                }
            }

            // The header is refreshed only after the user info fetch (and the character fetch,
            // when run) has succeeded.
            UIManager.UpdateHeaderMenu();
        }
    }

    public static Dictionary<int, PresentBoxListItemData> GetTestDatas()
    {
        Dictionary<int, PresentBoxListItemData> pDatas = new Dictionary<int, PresentBoxListItemData>();
        // Builds 60 entries keyed 0 to 59; each entry's id equals its key because pDatas.Count
        // equals i at every call.
        for (int i = 0; i < 60; i++)
        {
            PresentBoxListItemData pData = CreateTestData(pDatas.Count);
            pDatas.Add(i, pData);
        }

        return pDatas;
    }
    static PresentBoxListItemData CreateTestData(int allCount)
    {
        PresentBoxListItemData itemData = new PresentBoxListItemData();
        itemData.PresentData = new PresentData();
        itemData.PresentData.title = allCount.ToString();
        itemData.PresentData.comment = "------" + UnityEngine.Random.Range(0, 99999999).ToString();
        itemData.PresentData.from_date = "2016-07-04 12:49:10";
        // The int overload of Random.Range excludes the maximum, so kind is 1 to 3, obj_kind is
        // 100, 110, 120 or 130, and status below is 0 or 1.
        itemData.PresentData.kind = UnityEngine.Random.Range(1, 4);
        itemData.PresentData.obj = new Obj();
        itemData.PresentData.obj.obj_kind = 100 + UnityEngine.Random.Range(0, 4) * 10;

        itemData.PresentData.status = UnityEngine.Random.Range(0, 2);
        itemData.PresentData.id = allCount;
        return itemData;
    }

    /// <summary>
    /// プレゼント受取成功確認
    /// </summary>
    /// <returns>アイテム受取成功判定</returns>
    bool CheckPresentReceive(List<PresentReceive> pr, out bool isReceiveSuccess, out bool characterOwned)
    {
        // Scans all results: each is dumped, any result carrying a character sets characterOwned,
        // and any result with a true result flag counts as success.
        isReceiveSuccess = false;

        // キャラを所持しているか判定
        characterOwned = false;

        foreach (var data in pr)
        {
            data.Dump();

            if (data.chara != null)
            {
                data.chara.Dump();
                // 獲得したキャラは所持確定
                characterOwned = true;
            }

            //アイテム受取結果を確認させる
            if (data.result)
            {
                //1件でも受取できた場合は成功とする仕様。
                isReceiveSuccess = true;
            }
        }

        // When no result succeeded, including an empty list, the over-limit popup is shown and
        // false is returned.
        if (!isReceiveSuccess)
        {
            Helper.ShowPopupCommon("プレゼント受取", "所持数をオーバーするため\n受け取ることができません", null);
            return false;
        }
        return true;
    }
}
