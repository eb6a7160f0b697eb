/*
 * Builds web page URLs by filling the numbered placeholders of relative path templates with
 * String.Format, then prefixing a fixed site root in AttachDomain. The contact page carries its
 * own full URL, and the store link appends the app's bundle identifier to a market scheme. Each
 * template must receive as many arguments as its highest placeholder index needs, or String.Format
 * throws FormatException.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// アプリ全体に共通する定数を定義
/// </summary>
public class GlobalSettings
{
    // 規約ページ側でパスが規定されているので固定
    public const string AGREEMENT = "terms_first_android";

    public const string SPECIAL_COMMERCIAL_LAW = "transactions_android";

    /// <summary>
    /// Already a complete URL with its own host, so ContactPage formats it without AttachDomain.
    /// </summary>
    private const string CONTACT_PATH = "https://support.example/sp-inq/MOB002/1?id={0}";
    /// <summary>
    /// storeのアプリidは今後変更の可能性あり
    /// iosはidで指定、androidはbundlerIdで指定（アプリのプロパティにある）
    /// </summary>
    private const string STORE_PATH = "market://details?id=";
    /// <summary>
    /// Sent as the os_kind value by UserIdAndOsKind, ConstPage, RankingRulePage and
    /// TrainingRulePage.
    /// </summary>
    private const int OS_KIND = 2;

    public const string HELP = "help";
    public const string FUNDING_DESICION = "settlement";

    /// <summary>
    /// お知らせメニュー
    /// </summary>
    public const string INFORMATION_GATEWAY = "game/info/all?user={0}";
    public const string EVENT_GATEWAY = "game/info/event_all?user={0}";
    public const string GACHA_PATH = "game/info/gasha?id={0}";
    public const string AUTH_WEBVIEW_PATH = "game/info?id={0}&user={1}";

    public const string CONSTANT_PATH = "game/info?id={0}";
    public const string CONSTANT_PATH_AUTH = "game/info?id={0}&user={1}&os_kind={2}";

    /// <summary>
    /// These three take the event id in {0} and the user in {1}, which is the order EventPage
    /// passes them.
    /// </summary>
    public const string EVENT_PAGE = "game/info/event?event={0}&user={1}";
    public const string EVENT_REWARD = "game/info/event_reward?event={0}&user={1}";
    public const string EVENT_RANKING_REWARD = "game/info/ranking_reward?event={0}&user={1}";

    public const string RANKING_RULE = "game/info/ranking_rule?user={0}&os_kind={1}";

    public const string TRAINING_RULE = "game/info/training_rule?user={0}&os_kind={1}";

    /// <summary>
    /// Both take the advent id in {0} and the user in {1}, matching AdventPage's argument order.
    /// </summary>
    public const string ADVENT_RULE = "game/info/advent_rule?advent_id={0}&user={1}";
    public const string ADVENT_REWARD = "game/info/advent_reward?advent_id={0}&user={1}";

    /// <summary>
    /// バナー画像URL
    /// </summary>
    public const string ASSET_PATH = "https://dl.game.example/asset/";

    /// <summary>
    /// ユーザID と OSShumei
    /// </summary>
    public static string UserIdAndOsKind()
    {
        // Reads the encrypted user id at call time. An id of "abc" yields "user=abc&os_kind=2".
        var cid = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.crypted_user_id;
        return String.Format("user={0}&os_kind={1}", cid, OS_KIND);
    }

    public static string ConstPage(string pageName, string cryptId = "")
    {
        // The authenticated form is built first and replaced when cryptId is null or empty.
        // ConstPage("help", "abc") gives "game/info?id=help&user=abc&os_kind=2" under the site
        // root, while ConstPage("help") gives "game/info?id=help".
        string url = String.Format(GlobalSettings.CONSTANT_PATH_AUTH, pageName, cryptId, OS_KIND);
        if (string.IsNullOrEmpty(cryptId))
        {
            url = String.Format(GlobalSettings.CONSTANT_PATH, pageName);
        }

        return AttachDomain(url);
    }

    public static string GachaPage(string id)
    {
        string url = String.Format(GlobalSettings.GACHA_PATH, id);
        return AttachDomain(url);
    }

    public static string InfoGateWay(string cryptId)
    {
        string url = String.Format(GlobalSettings.INFORMATION_GATEWAY, cryptId);
        return AttachDomain(url);
    }

    public static string InfoPage(string id, string cryptId)
    {
        string url = String.Format(GlobalSettings.AUTH_WEBVIEW_PATH, id, cryptId);
        return AttachDomain(url);
    }

    public static string ContactPage(string cryptId)
    {
        return String.Format(CONTACT_PATH, cryptId); // これはドメインはいらない
    }

    public static string EventGateway(string cryptId)
    {
        string url = String.Format(GlobalSettings.EVENT_GATEWAY, cryptId);
        return AttachDomain(url);
    }

    // pageNameは定数を使用して下さい
    public static string EventPage(string eventId, string cryptId, string pageName)
    {
        // pageName acts as the format string, so it must be a template using only {0} for the
        // event and {1} for the user. A higher placeholder index throws FormatException.
        string url = String.Format(pageName, eventId, cryptId);
        return AttachDomain(url);
    }
    public static string AdventPage(string eventId, string cryptId, string pageName)
    {
        string url = String.Format(pageName, eventId, cryptId);
        return AttachDomain(url);
    }

    public static string RankingRulePage(string cryptId)
    {
        string url = String.Format(GlobalSettings.RANKING_RULE, cryptId, OS_KIND);
        return AttachDomain(url);
    }

    public static string TrainingRulePage(string cryptId)
    {
        string url = String.Format(GlobalSettings.TRAINING_RULE, cryptId, OS_KIND);
        return AttachDomain(url);
    }

    public static string AppStorePath()
    {
        // Appends the running app's bundle identifier directly after the "id=" prefix.
        return STORE_PATH + Application.bundleIdentifier;
    }

    private static string AttachDomain(string url)
    {
        // The root ends with a slash, so every template here is written without a leading one.
        return "https://game.example/" + url;
    }
}
