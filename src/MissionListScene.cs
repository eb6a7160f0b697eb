/*
 * Mission list scene. On start it places the MissionList prefab under itself, then fetches
 * missions from the server in the background and hands the filled dictionary to MissionList.Init.
 * The scene reports READY right away, without waiting for the fetch.
 */
using System.Collections;
using System.Collections.Generic;
using ApiData;
using UnityEngine;

public class MissionListScene : SceneBase
{
    private MissionList missionList;
    /// <summary>
    /// Mission items keyed by mission id; a repeated id overwrites the earlier entry.
    /// </summary>
    private Dictionary<int, MissionListItemData> pDatas = new Dictionary<int, MissionListItemData>();

    void Awake()
    {
        m_SceneStart = OnStart();
    }

    IEnumerator OnStart()
    {
        UIManager.DrawShareMenu(true, true, true);

        missionList = ResourceManager.LoadPrefab("Prefabs/UI/MissionList").GetComponent<MissionList>();
        missionList.transform.parent = transform;
        missionList.transform.localPosition = Vector3.zero;
        missionList.transform.localScale = Vector3.one;

        pDatas = new Dictionary<int, MissionListItemData>();

        // Init runs whether or not the fetch succeeded; on failure it receives the still-empty
        // dictionary.
        StartCoroutine(GetMissionListFromServer(delegate(bool isSuccess)
        {
            missionList.Init(ref pDatas, this);
        }, false));

        m_State = SCENE_STATE.READY;
        yield return null;
    }

    public void BackToMenu()
    {
        if(StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
        {
            return;
        }
        SceneDirector.instance.NextScene(Scenes.MAIN, null);
    }

    public IEnumerator GetMissionListFromServer(BoolParameterDel onServerCallback, bool isGetClearList)
    {
        // Sends 1 when the cleared list is wanted and 0 otherwise.
        int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestMissionList((!isGetClearList) ? 0 : 1);
        while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
        {
            yield return null;
        }

        if (!HTTP.PacketSuccession(packetNumber))
        {
            if (onServerCallback != null)
            {
                onServerCallback(false);
            }
            yield break;
        }

        List<MissionInfo> presentDatas = (List<MissionInfo>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.MISSION_INFO);
        foreach (MissionInfo data in presentDatas)
        {
            // Entries are written into the existing dictionary, so a later call keeps missions
            // from an earlier one.
            pDatas[data.id] = new MissionListItemData
            {
                MissionInfo = data
            };
        }
        if (onServerCallback != null)
        {
            onServerCallback(true);
        }
    }
}
