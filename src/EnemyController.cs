/*
 * Drives an enemy avatar. On each control tick it may request an attack based on the puzzle timer,
 * then lets the state controller serve requests and update. An attack fires when the seconds
 * elapsed since the last attack equal the model's attackTime plus Order. When the enemy state
 * controller reports death, it places a bonus popup under this avatar. The popup shows the master
 * coin value as coins, or, for enemy types 100 and up, as event points with the event icon.
 */
using System.Collections.Generic;
using MasterData;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 敵制御クラス
/// </summary>
public class EnemyController : PlayerController
{
    private TimeProcess m_TimeProc;
    
    /// <summary>
    /// Time left at the previous attack; it starts at 60, so the first interval is measured from
    /// there.
    /// </summary>
    private int m_lastTime = 60;
        
    protected override AvatarModel CreateModelData()
    {
        return new EnemyModel(m_Index);
    }

    /// <summary>
    /// Requests are dropped while no state controller exists.
    /// </summary>
    public override void Request(AvatarStateBase.State req)
    {
        if(m_StateControl != null)
        {
            m_StateControl.Request(req);
        }
    }

    #region private function
    protected override void AvatarControlProcess()
    {
        AttackRequest();
        m_StateControl.ServeRequest();
        m_StateControl.StateUpdate();
    }

    private void AttackRequest()
    {
        // The timer is looked up on first use and then cached.
        if(m_TimeProc == null)
        {
            m_TimeProc = PuzzleManager.instance.TimeProcessor;
        }
        
        // No attacks are requested once time has run out.
        if(m_TimeProc.IsEnd())
        {
            return;
        }
        
        // The difference must equal the interval exactly on some tick; with attackTime 6 and Order
        // 0, attacks come at 54, 48 and 42 seconds left.
        if (m_lastTime - m_TimeProc.TimeLeft == m_Model.data.attackTime + Order)
        {
            m_lastTime = m_TimeProc.TimeLeft;
            Request(AvatarStateBase.State.ATTACK);
        }
    }

    #endregion

    public EnemyModel GetModel()
    {
        return m_Model as EnemyModel;
    }

    protected override void SetupStateController()
    {
        base.SetupStateController();
        (m_StateControl as EnemyStateControl).OnEnemyDead += OnEnemyDead;
    }

    void OnEnemyDead()
    {
        EnemyModel model = GetModel();
        
        EnemyMaster master = MasterDataManager.instance.GetEnemyById(model.enemyData.id);

        GameObject prefab = ResourceManager.LoadPrefab("Effects/EnemyBonus");
        // The popup is kept inactive while it is configured, then shown once it is parented and
        // placed.
        prefab.gameObject.SetActive(false);

        if (master.type < 100)
        {
            Helper.FindChild(prefab, "EventPoint").SetActive(false);
            Helper.FindChild(prefab, "Coin").SetActive(true);
            Helper.FindChild<Text>(prefab, "CoinValue").text = "" + master.coin;
        }
        else
        {
            var api = (List<ApiData.EventInfo>)ApiDataManager.instance.GetApiData(ApiDataEnum.EVENT_INFO);
            // The icon is only replaced when event info exists and its first entry has a positive
            // icon type; otherwise the prefab's own image stays.
            if(api != null && api.Count > 0 && api[0].icon_type > 0)
            {
                ResourceManager.instance.SetupPuzzleBg("pointIcon" + api[0].icon_type,
                    prefab.transform.FindChild("AnimRoot/EventPoint/EventPointImage").GetComponent<Image>());
            }
            Helper.FindChild(prefab, "Coin").SetActive(false);
            Helper.FindChild(prefab, "EventPoint").SetActive(true);
            Helper.FindChild<Text>(prefab, "EventPointValue").text = "" + master.coin;
        }

        prefab.transform.SetParent(transform);

        // The vertical offset depends on the loaded object's name: 80 for EnemyT, otherwise 60.
        if (prefab.name == "EnemyT")
        {
            prefab.transform.localPosition = new Vector3(0,80,0);
        }
        else
        {
            prefab.transform.localPosition = new Vector3(0,60,0);
        }
        
        prefab.transform.localScale = Vector3.one;

        prefab.gameObject.SetActive(true);

    }
}
