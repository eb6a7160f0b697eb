/*
 * Keeps the player and enemy avatar controllers for a scene and serves them through a static
 * instance set in Awake. LoadAvatars must run first: it builds the player list from the serialized
 * slots and initializes one enemy per enemy in the user data. Later calls pick players, enemies
 * and opponents from those lists, and OnDestroy destroys every avatar object.
 */
using UnityEngine;
using System.Collections.Generic;

public class AvatarManager : MonoBehaviour
{
    [SerializeField]
    private List<AvatarControllerBase> m_PlayerCtrlList;
    /// <summary>
    /// Becomes the same list object as m_PlayerCtrlList once LoadAvatars runs, so removals there
    /// shrink the serialized list too; it is null before then.
    /// </summary>
    private List<AvatarControllerBase> m_SpawnedPlayerList;
    [SerializeField]
    private List<AvatarControllerBase> m_EnemyCtrlList;

    private int m_EnemyRange;
    private int m_CurrentPlayerIndex;

    public List<AvatarControllerBase> Players
    {
        get { return m_SpawnedPlayerList; }
    }
    public List<AvatarControllerBase> Enemies
    {
        get { return m_EnemyCtrlList; }
    }

    /// <summary>
    /// Cycles the turn index through the spawned players, e.g. with two players 0, 1, 0.
    /// </summary>
    public void SetNextPlayer()
    {
        m_CurrentPlayerIndex++;
        if (m_CurrentPlayerIndex >= Players.Count)
        {
            m_CurrentPlayerIndex = 0;
        }
    }

    public int CurrentPlayer
    {
        get { return m_CurrentPlayerIndex; }
    }

    private static AvatarManager m_Instance;
    public static AvatarManager instance
    {
        get
        {
            return m_Instance;
        }
    }

    void Awake()
    {
        m_Instance = this;
    }

    public void LoadAvatars()
    {
        m_SpawnedPlayerList = m_PlayerCtrlList;
        m_SpawnedPlayerList[0].Init(0);

        if(StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.top != null)
        {
            m_SpawnedPlayerList[2].Init(2);
        }
        else
        {
            // Slot 2 is removed before slot 1 so that index 1 still points at the bottom slot;
            // with both side characters missing, [A,B,C] becomes [A,B] and then [A].
            m_SpawnedPlayerList.RemoveAt(2);
        }

        if (StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.bottom != null)
        {
            m_SpawnedPlayerList[1].Init(1);
        }
        else
        {
            m_SpawnedPlayerList.RemoveAt(1);
        }

        // エネミー
        int SpawnNum = StaticMonoBehaviour<UserDataManager>.instance.Proxy.Enemies.Count;
        m_EnemyRange = SpawnNum;

        for (int loop = 0; loop < m_EnemyRange; loop++)
        {
            ((EnemyController)m_EnemyCtrlList[loop]).Init(loop);
        }
    }

    public EnemyController GetEnemy()
    {
        return GetRandomEnemy();
    }

    public List<EnemyController> GetAllEnemy()
    {
        List<EnemyController> list = new List<EnemyController>();
        foreach(AvatarControllerBase item in m_EnemyCtrlList)
        {
            list.Add((EnemyController)item);
        }
        return list;
    }

    public EnemyController GetRandomEnemy()
    {
        // Integer Range excludes the upper bound, so with three enemies the index is 0, 1 or 2;
        // with none it is 0.
        int index = Random.Range(0, m_EnemyRange);
        if (index > m_EnemyRange-1)
        {
            index = 0;
        }

        return (EnemyController)m_EnemyCtrlList[index];
    }

    public PlayerController GetPlayer()
    {
        return (PlayerController)m_SpawnedPlayerList[0];
    }

    public AvatarControllerBase GetOpponent(AvatarType myType)
    {
        switch (myType)
        {
            case AvatarType.PLAYER:
                return GetEnemy();
            case AvatarType.ENEMY:
                return GetPlayer();
            default:
                return GetEnemy();
        }
    }


    void OnDestroy()
    {
        // Appends the enemies to the player list so that one loop destroys both; passing true lets
        // DestroyImmediate remove asset objects as well.
        m_SpawnedPlayerList.AddRange(m_EnemyCtrlList);

        foreach (AvatarControllerBase avatar in m_SpawnedPlayerList)
        {
            if (avatar != null)
            {
                DestroyImmediate(avatar.gameObject, true);
                m_Instance = null;
            }
        }
    }
}
