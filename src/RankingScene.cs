/*
 * Prepares the ranking screen. It refreshes the menus, requests the player's own high-score
 * ranking entry and waits for the request to finish. On success it fills the "itemPlayer" panel.
 * After a 0.1-second pause it marks the scene ready. The three button handlers open popups for the
 * high-score ranking, the weekly ranking and the rule page shown in a webview.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary
/// ランキングシーンのクラス
/// </summary
public class RankingScene : SceneBase
{

    void Awake()
    {
        m_SceneStart = OnStart();
    }

    IEnumerator OnStart()
    {
        UIManager.UpdateHeaderMenu();
        UIManager.DrawShareMenu(true, true, true);

        // 自分の次元・団子データを更新する
        int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestHighScoreRankingList(0, 1);
        while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
        {
            yield return null;
        }
        // On failure the player panel stays unfilled, but the scene still reaches READY.
        if (HTTP.PacketSuccession(packetNumber))
        {
            LoadPlayerDetailPanel(StaticMonoBehaviour<UserDataManager>.instance.Proxy.MyHighScoreRanking);
        }

        // シーン遷移アニメーション
        yield return new WaitForSeconds(0.1f);

        m_State = SCENE_STATE.READY;
    }

    /// <summary
    /// 次元ランキングボタンタップ時のコールバック
    /// </summary
    public void OnClick_HighRanking()
    {
        Dictionary<string, object> args = new Dictionary<string, object>();
        // Opens the same popup type as the event ranking, with isEventRanking set to false.
        args.Add("isEventRanking", false);
        Helper.ShowPopup<PopupEventRanking>(args);
    }

    /// <summary
    /// 週間ランキングボタンタップ時のコールバック
    /// </summary
    public void OnClick_WeeklyRanking()
    {
        UIManager.ShowPopup("PopupWeeklyRanking", null, null);
    }

    /// <summary
    /// ランキングルールボタンタップ時のコールバック
    /// </summary
    public void OnClick_Rule()
    {
        // ポップアップにてインターネットブラウザを表示
        string userId = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.crypted_user_id;
        // The rule page URL is built by GlobalSettings from the user's encrypted ID.
        string url = GlobalSettings.RankingRulePage(userId);
        Dictionary<string, object> args = new Dictionary<string, object>();
        args["title"] = "ランキングとは";
        args["url"] = url;
        UIManager.ShowPopup("PopupWebview", args, null);
    }

    /// <summary
    /// Myランキングの情報を使って自分の順位表示を更新
    /// </summary
    /// <param name="myData">
    /// プレイヤーの最新のランキング情報。
    /// </param
    private void LoadPlayerDetailPanel(ApiData.RankingFriend myData)
    {
        // Finds the child component named "itemPlayer" and loads the player's entry into it,
        // passing 0 as the second argument.
        var playerComp = Helper.FindChild<EventRankListItem>(this, "itemPlayer");
        playerComp.SetData(new EventRankListItemData(myData), 0);
    }
}
