/*
 * Builds the opening cut-in for a puzzle battle. Setup reads the enemy list, the front character
 * and the target score, shows the party thumbnails, and then dispatches by method name to
 * OnOneEnemy, OnTwoEnemy or OnThreeEnemy. Each of these places enemy avatars at its own spawn
 * points, and SetupCommon then adds the player avatar and the target score, shows the cut-in and
 * reveals the party icons after a delay. Every avatar that is loaded has its animation frozen, is
 * tracked in m_LoadedGO and is destroyed together with the cut-ins in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using ApiData;
using UnityEngine.UI;
using MasterData;

public class OpeningProcess : MonoBehaviour
{
    public enum STYLE
    {
        /// <summary>
        /// The numeric value is the index used into the player spawn points, target scores and
        /// cut-ins, and also the last enemy index spawned.
        /// </summary>
        ONE_ENEMY = 0,
        TWO_ENEMY = 1,
        THREE_ENEMY = 2,
    }

    [SerializeField]
    private GameObject[] m_Cutins;
    [SerializeField]
    private GameObject m_OneEnemySpawnPoint;
    [SerializeField]
    private GameObject[] m_TwoEnemySpawnPoints;
    [SerializeField]
    private GameObject[] m_ThreeEnemySpawnPoints;
    [SerializeField]
    private GameObject[] m_PlayerSpawnPoints;
    [SerializeField]
    private NumberManager[] m_TargetScores;
    [SerializeField]
    private GameObject m_PartyIcons;
    [SerializeField]
    private Image m_BottomChara;
    [SerializeField]
    private Image m_TopChara;

    /// <summary>
    /// Avatars created by AddFrontChara, kept so OnDestroy can destroy them.
    /// </summary>
    private List<GameObject> m_LoadedGO = new List<GameObject>();

    private List<EnemyData> m_Enemies;
    private int m_FrontChara;
    private int m_TargetScore;

    public void Setup(OpeningProcess.STYLE style)
    {
        m_Enemies = UserDataManager.instance.Proxy.Enemies;
        m_FrontChara = UserDataManager.instance.Proxy.PuzzleCharacter.front.id;
        m_TargetScore = UserDataManager.instance.Proxy.CalculateTargetScore;

        this.PartyChara();

        // The conversion must turn each style name into its method's suffix, such as ONE_ENEMY
        // into OneEnemy for OnOneEnemy. Renaming either side breaks the dispatch without a compile
        // error.
        string processName = style.ToString();
        processName = Utility.StartCapital(processName);
        processName = Utility.ToPascalCase(processName);
        processName = string.Format("On{0}", processName);
        Invoke(processName, 0);
    }

    public void Hide()
    {
        foreach(var cutin in m_Cutins)
        {
            cutin.SetActive(false);
        }

        m_PartyIcons.SetActive(false);
    }

    private void OnDestroy()
    {
        foreach(var go in m_LoadedGO)
        {
            // Passing true lets DestroyImmediate remove asset objects as well.
            if(go != null)
                DestroyImmediate(go, true);
        }

        m_LoadedGO.Clear();
        m_LoadedGO = null;

        foreach(var cutin in m_Cutins)
        {
            if(cutin != null)
                DestroyImmediate(cutin, true);
        }

        m_Cutins = null;
        m_OneEnemySpawnPoint = null;
        m_TwoEnemySpawnPoints = null;
        m_ThreeEnemySpawnPoints = null;
        m_PlayerSpawnPoints = null;

        if(m_PartyIcons != null)
            DestroyImmediate(m_PartyIcons, true);
    }

    private void PartyChara()
    {
        if(UserDataManager.instance.Proxy.PuzzleCharacter.bottom != null)
        {
            Front flag = UserDataManager.instance.Proxy.PuzzleCharacter.bottom;
            var user_chara = UserDataManager.instance.GetUserCharacterByMasterId(flag.id);
            // The thumbnail uses the evolved art only when the user's own copy has an evolution
            // above 0. A character the user does not have counts as unevolved.
            var evolution_need = (user_chara == null) ? false : (user_chara.evolution > 0);

            ResourceManager.instance.SetupThumbnailByIdAndSetActive(flag.id, evolution_need, m_BottomChara);
        }
        else
        {
            // A missing bottom member hides the Bottom slot under the party icons; the top member
            // is handled the same way below.
            GameObject go = Helper.FindChild(m_PartyIcons, "Bottom");
            if(go != null)
            {
                go.SetActive(false);
            }
        }

        if(UserDataManager.instance.Proxy.PuzzleCharacter.top != null)
        {
            Front flag = UserDataManager.instance.Proxy.PuzzleCharacter.top;
            var user_chara = UserDataManager.instance.GetUserCharacterByMasterId(flag.id);
            var evolution_need = (user_chara == null) ? false : (user_chara.evolution > 0);

            ResourceManager.instance.SetupThumbnailByIdAndSetActive(flag.id, evolution_need, m_TopChara);
        }
        else
        {
            GameObject go = Helper.FindChild(m_PartyIcons, "Top");
            if(go != null)
            {
                go.SetActive(false);
            }
        }
    }

    private void OnOneEnemy()
    {

        int index = 0;

        // The enemy is spawned only when the list and its first entry exist; the player avatar is
        // added in SetupCommon in either case.
        if(m_Enemies != null && m_Enemies[index] != null)
        {
            AddFrontChara(AvatarType.ENEMY, m_OneEnemySpawnPoint, index);
        }
            
        SetupCommon(index);
    }

    private void OnTwoEnemy()
    {

        int index = 1;

        if(m_Enemies != null)
        {
            // Enemy i goes to spawn point i, so two or three list entries are read and null
            // entries are skipped.
            for(int i = 0; i <= index; ++i)
            {
                if(m_Enemies[i] != null)
                {
                    AddFrontChara(AvatarType.ENEMY, m_TwoEnemySpawnPoints[i], i);
                }
            }
        }

        SetupCommon(index);
    }

    private void OnThreeEnemy()
    {
        int index = 2;

        if(m_Enemies != null)
        {
            for(int i = 0; i <= index; ++i)
            {
                if(m_Enemies[i] != null)
                {
                    AddFrontChara(AvatarType.ENEMY, m_ThreeEnemySpawnPoints[i], i);
                }
            }
        }

        SetupCommon(index);
    }

    private void SetupCommon(int index)
    {
        var user_chara = UserDataManager.instance.GetUserCharacterByMasterId(m_FrontChara);
        var evolution_need = (user_chara == null) ? false : (user_chara.evolution > 0);
        // The front character's id is passed as an override, so the player avatar ignores the
        // enemy entry that AddFrontChara also reads.
        AddFrontChara(AvatarType.PLAYER, m_PlayerSpawnPoints[index], index, m_FrontChara, evolution_need);

        if(PuzzleDataManager.AdventData != null)
        {
            //通常ダンジョンはバトルジョブ
            if(PuzzleDataManager.AdventData.type != 2)
            {
                // For advent types other than 2, the score box is made fully transparent and the
                // score is hidden; with no advent data, or with type 2, the target score is shown.
                Color color = UnityEngine.Color.white;
                color.a = 0.0f;

                (m_TargetScores[index].transform.parent.GetComponent<Image>()).color = color;
                m_TargetScores[index].gameObject.SetActive(false);
            }
            //バトルジョブ
            else
            {
                m_TargetScores[index].Value = m_TargetScore;
            }
        }
        else
        {
            m_TargetScores[index].Value = m_TargetScore;
        }


        m_Cutins[index].SetActive(true);

        // The party icons appear 0.3 seconds after the cut-in is switched on.
        StaticMonoBehaviour<AutoTimer>.instance.AddDelay(0.3f, () =>{
            m_PartyIcons.SetActive(true);
        });
    }

    private void AddFrontChara(AvatarType type, GameObject spawnPoint, int index, int idOverride = 0, bool evolveOverride = false)
    {
        // The enemy entry is read even for the player avatar; a null list or null entry leaves
        // the enemy values at their defaults.
        var enemy = (m_Enemies != null) ? m_Enemies[index] : null;

        int chara_id = (enemy != null) ? enemy.chara_id : 0;
        bool evolved = (enemy != null) && enemy.evolution > 0;

        // A positive override replaces both the id and the evolution flag, so a front character id
        // of 0 falls back to the enemy entry's character.
        if(idOverride > 0)
        {
            evolved = evolveOverride;
            chara_id = idOverride;
        }

        var go = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByMasterId(chara_id, type, evolved, AVATAR_SIZE.SMALL, false);
        m_LoadedGO.Add(go);
            
        spawnPoint.AddChild(go);
        go.Normalize();

        // The avatar is loaded at SMALL size, but after parenting and Normalize it is scaled
        // evenly on all three axes to the value returned for LARGE.
        var size = StaticMonoBehaviour<CommonAvatarLoader>.instance.GetSize(AVATAR_SIZE.LARGE);
        go.transform.localScale = new Vector3(size, size, size);

        StartCoroutine(HaltCharacterAnimation(go));
    }

    IEnumerator HaltCharacterAnimation(GameObject go)
    {
        // The CommonView may not exist yet when loading returns, so the loop checks again at the
        // end of each frame and freezes the animation with TimeScale 0 once it appears.
        while(go.GetComponentInChildren<CommonView>() == null)
        {
            yield return new WaitForEndOfFrame();
        }

        go.GetComponentInChildren<CommonView>().TimeScale = 0.0f;
    }
}
