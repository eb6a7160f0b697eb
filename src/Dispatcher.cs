/*
 * Routes home-banner taps to scene changes, popups or web views. DipatchByHomeBannerIndex picks a
 * banner news entry and converts its article text into a DispatchProtocol. ReadParamByProtocol
 * turns its jump_url into a string dictionary, and the handler registered for that protocol in the
 * constructor is then invoked. The POPUP handler can hand off to a popup-name handler from a
 * second table. The web-view handlers append a user and OS query through FinalizeUrl.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class Dispatcher
{
    public enum DispatchProtocol
    {
        NONE = -1,
        SCENE,
        POPUP,
        SCREEN_WV,
        WV,
    }

    delegate void DispatchAction(Dictionary<string, string> param);
    private Dictionary<DispatchProtocol, DispatchAction> m_DispatchActions;
    /// <summary>
    /// Popup-name handlers that replace the generic ShowPopup path in OnDefaultPopup.
    /// </summary>
    private Dictionary<string, DispatchAction> m_PopupDispatchActions;

    public Dispatcher()
    {
        m_DispatchActions = new Dictionary<DispatchProtocol, DispatchAction>();
        m_PopupDispatchActions = new Dictionary<string, DispatchAction>();
        SetupDispatchActions();
    }

    protected void SetupDispatchActions()
    {
        m_DispatchActions[DispatchProtocol.SCENE] = OnSceneChange;
        m_DispatchActions[DispatchProtocol.POPUP] = OnDefaultPopup;
        m_DispatchActions[DispatchProtocol.SCREEN_WV] = OnScreenWebview;
        m_DispatchActions[DispatchProtocol.WV] = OnPopupWebview;
        m_PopupDispatchActions["PopupStrongEnemy"] = OnPopupStrongEnemy;
    }

    void OnPopupStrongEnemy(Dictionary<string, string> param)
    {
        if (param == null) return;
        if (!param.ContainsKey("id")) return;
        // The id goes through int.Parse, so a non-numeric value throws. The popup receives the
        // list index, not the id.
        var target_advent_id = int.Parse(param["id"]);
        var adventInfoList = StaticMonoBehaviour<UserDataManager>.instance.Proxy.AdventInfoList;
        if (adventInfoList == null) return;
        var advent_index = adventInfoList.FindIndex(x => x.id == target_advent_id);
        if (advent_index < 0) return;

        var initParams = new Dictionary<string, object>
        {
            {"index", advent_index}
        };

        UIManager.ShowPopup("PopupStrongEnemy", initParams);
    }

    void OnDefaultPopup(Dictionary<string, string> param)
    {
        if (param == null) return;
        if (!param.ContainsKey("name")) return;
        var popup_name = param["name"];
        // name is removed first so that it is not passed on to the popup or the special handler.
        // This also changes the caller's dictionary.
        param.Remove("name");
        if (m_PopupDispatchActions.ContainsKey(popup_name) && (m_PopupDispatchActions[popup_name] != null))
        {
            m_PopupDispatchActions[popup_name].Invoke(param);
        }
        else
        {
            // String values are converted into the object-valued dictionary that ShowPopup takes.
            var initParams = param.ToDictionary(x => x.Key, x => (object)x.Value);
            UIManager.ShowPopup(popup_name, initParams);
        }
    }

    void OnSceneChange(Dictionary<string, string> param)
    {
        if (param == null) return;
        // SCENE parameters carry the raw jump_url under the key "param", as built by
        // ReadParamByProtocol.
        var scene_name = param["param"];
        var scene = MasterData.Utility.ConvertStringToEnum<Scenes>(scene_name, true);
        // EVENT goes through UIManager.OnButtonEvent instead of a direct NextScene.
        if (scene == Scenes.EVENT)
        {
            UIManager.OnButtonEvent();
        }
        else
        {
            SceneDirector.instance.NextScene(scene);
        }
    }

    void OnScreenWebview(Dictionary<string, string> param)
    {
        if (param == null) return;
        var url = param["param"];
        if (string.IsNullOrEmpty(url)) return;
        SceneDirector.instance.ShowFullScreenWebView(FinalizeUrl(url));
    }

    void OnPopupWebview(Dictionary<string, string> param)
    {
        if (param == null) return;
        if (!param.ContainsKey("url")) return;
        var url = param["url"];
        if (string.IsNullOrEmpty(url)) return;
        // url is removed and then re-added in finalized form, so the remaining keys pass through
        // unchanged.
        param.Remove("url");
        var initParams = param.ToDictionary(x => x.Key, x => (object)x.Value);
        initParams["url"] = FinalizeUrl(url);
        UIManager.ShowPopup("PopupWebview", initParams);
    }

    string FinalizeUrl(string url)
    {
        // For example, "news/1" becomes DOMAIN + "/news/1?" + the user query, while "page?a=1" is
        // joined with "&" instead.
        var connectChar = (url.Contains('?')) ? "&" : "?";
        var finalUrl = string.Format("{0}/{1}{2}{3}", 
            HTTP.DOMAIN, 
            url, 
            connectChar, 
            GlobalSettings.UserIdAndOsKind());
        return finalUrl;
    }

    public void DipatchByHomeBannerIndex(int index)
    {
        var newsList = (List<ApiData.News>) StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.BANNER);
        if (newsList == null) return;
        // Only entries with category_id 22 are kept, and index counts within this filtered list,
        // so index 1 is the second such entry.
        var validNewsList = newsList.FindAll(x => x.category_id == 22);
        if (validNewsList == null || validNewsList.Count <= 0) return;
        if (index >= validNewsList.Count) return;
        var news = validNewsList[index];
        if (string.IsNullOrEmpty(news.jump_url)) return;
        if (string.IsNullOrEmpty(news.article)) return;

        // article holds the protocol name and jump_url holds its parameters.
        var protocol = MasterData.Utility.ConvertStringToEnum<DispatchProtocol>(news.article.ToUpper(), true);
        var jump_param = news.jump_url;

        m_DispatchActions[protocol].Invoke(ReadParamByProtocol(jump_param, protocol));
    }

    Dictionary<string, string> ReadParamByProtocol(string param, DispatchProtocol protocol)
    {
        Dictionary<string, string> readParam = null;
        switch (protocol)
        {
            case DispatchProtocol.POPUP:
            case DispatchProtocol.WV:
                // For POPUP and WV, jump_url is parsed as CSV key-value strings. If CSV parsing
                // returns null, the handler receives null and returns early.
                var param_kvp_array = MasterData.Utility.ParseCSVDataToStrArray(param);
                if (param_kvp_array != null)
                {
                    readParam = MasterData.Utility.ParseKVPStringsToDict(param_kvp_array);
                }
                break;
            default:
                // Other protocols receive the whole jump_url under the single key "param".
                readParam = new Dictionary<string, string>();
                readParam["param"] = param;
                break;
        }
        return readParam;
    }
}
