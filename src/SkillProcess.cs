/*
 * Loads the party's active skills and the support character's passive skill, turns them into logic
 * objects and runs them during the puzzle. Start reads character data, builds one SkillBase per
 * active skill through SkillFactory and prepares each with its level and list index, which doubles
 * as the player index; a passive logic is built and prepared only when a support skill exists.
 * SetupPassive applies the passive. UseSkill performs the logic for AvatarManager's current
 * player, keeps IsInSkill true until that logic's callback, and passes the turn on. When
 * SkillTester.Instance is set, its test masters replace the character data.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ApiData;


/// <summary>
/// スキル
/// </summary>
public struct ActiveSkill
{
    /// <summary>
    /// スキル-系統
    /// </summary>
    public int skill;
    /// <summary>
    /// スキル-種類
    /// </summary>
    public int category;

    /// <summary>
    /// A default struct has zeros and is invalid, so the factory falls back to ColorBurst.
    /// </summary>
    public bool IsValid()
    {
        return (skill > 0 && category > 0);
    }
}

/// <summary>
/// パッシブスキル
/// </summary>
public struct PassiveSkill
{
    /// <summary>
    /// スキル-系統
    /// </summary>
    public int passive;
    /// <summary>
    /// スキル-種類
    /// </summary>
    public int category;

    /// <summary>
    /// Zero fields, as from a default struct, make the factory return TimePlus.
    /// </summary>
    public bool IsValid()
    {
        return (passive > 0 && category > 0);
    }
}

/// <summary>
/// Skills process.
/// </summary>
public class SkillProcess : MonoBehaviour
{
    #region スキル発動可否フラグ
    /// <summary>
    /// プレイヤーのキャラアクティブスキル
    /// </summary>
    private List<MasterData.SkillMaster> m_ActiveSkills;
    /// <summary>
    /// プレイヤーのキャラパッシブスキル
    /// </summary>
    private MasterData.SkillMaster m_PassiveSkill;
    #endregion

    #region スキルロジック
    /// <summary>
    /// アクティブスキルロジック
    /// </summary>
    private List<SkillBase> m_SkillLogics;
    /// <summary>
    /// パッシブスキルロジック
    /// </summary>
    private PassiveBase m_PassiveLogic;
    /// <summary>
    /// スキルロジック生成処理
    /// </summary>
    private SkillFactory m_Factory;
    #endregion

    /// <summary>
    /// スキルが適用されている時true
    /// </summary>
    public bool IsInSkill { get; private set; }

    /// <summary>
    /// スキルを発動した時に設定
    /// </summary>
    public int ActivatedTime { get; private set; }

    /// <summary>
    /// スキルのオートシャッフルの無効 true=有効  FASL=無効
    /// </summary>
    public bool IsSkillMax = false;

    #region インスペクター上設定項目
    [SerializeField]
    private GameObject m_SkillAvailable;    // スキル発動可能を表す画像
    [SerializeField]
    private GameObject m_SkillGauge;        // スキルゲージを表す画像
    [SerializeField]
    private EffectButton m_SkillButton;        // 下画面のスキルボタン
    [SerializeField]
    private Text m_ActiveLabel;                // アクティブスキル名のラベル
    [SerializeField]
    private Text m_PassiveLabel;            // パッシブスキル名のラベル
    [SerializeField]
    private GameObject m_SkillDisable;        // スキルが使用できない場合に表示するオブジェクト
    [SerializeField]
    private SpriteRenderer m_NoneSkillCover;// スキルのカバー

    #endregion インスペクター上設定項目

    /// <summary>
    /// Cached in Start; character and skill lookups in FetchSkillFromCharacters and PrepareLogic go
    /// through these.
    /// </summary>
    private MasterDataManager m_MstDtMng;
    private UserDataManager m_UsrDtMng;

    // Use this for initialization
    void Start()
    {
        IsInSkill = false;
        m_Factory = new SkillFactory();

        m_MstDtMng = StaticMonoBehaviour<MasterDataManager>.instance;
        m_UsrDtMng = StaticMonoBehaviour<UserDataManager>.instance;

        // If master data is not ready, nothing is built: m_SkillLogics stays null so UseSkill does
        // nothing, and m_PassiveLogic stays null so SetupPassive does nothing.
        if (!m_MstDtMng.IsReady)
        {
            return;
        }

        FetchSkillFromCharacters();

        // Logic objects must exist before PrepareLogic gives each its master, level and index.
        SetupLogic();
        PrepareLogic();

        SetupDebugVisual();
    }

    /// <summary>
    /// スキルを有効化したキャラから取得
    /// </summary>
    private void FetchSkillFromCharacters()
    {
        // A front member is required; support is optional and its id stays 0 without one.
        int frontId = m_UsrDtMng.Proxy.PuzzleCharacter.front.id;
        int supportId = 0;
        if (m_UsrDtMng.Proxy.PuzzleCharacter.support != null)
            supportId = m_UsrDtMng.Proxy.PuzzleCharacter.support.id;

        MasterData.CharacterMaster frontM = m_MstDtMng.GetCharaById(frontId);
        // A null supportM later leaves m_PassiveSkill unset, so no passive logic is built.
        MasterData.CharacterMaster supportM = m_MstDtMng.GetCharaById(supportId);

        // スキルを格納するリストの初期化
        m_ActiveSkills = new List<MasterData.SkillMaster>();

        // When a tester is present it replaces character data: the front test skill is added once
        // for front and again for each bottom or top member present, so the list length follows
        // the party size.
        if (SkillTester.Instance != null)
        {
            // スキルテスタークラスの初期化
            if (SkillTester.Instance.IsUse_FrontSkill)
            {
                m_ActiveSkills.Add(SkillTester.Instance.FrontCharaMaster);

                if (m_UsrDtMng.Proxy.PuzzleCharacter.bottom != null)
                {
                    m_ActiveSkills.Add(SkillTester.Instance.FrontCharaMaster);
                }

                if (m_UsrDtMng.Proxy.PuzzleCharacter.top != null)
                {
                    m_ActiveSkills.Add(SkillTester.Instance.FrontCharaMaster);
                }
            }

            if (SkillTester.Instance.IsUse_SupportSkill)
            {
                m_PassiveSkill = SkillTester.Instance.SupportCharaMaster;
            }
        }
        else
        {
            int frontSkillId = m_UsrDtMng.Proxy.PuzzleCharacter.front.override_skill_id;
            // A positive override id wins; otherwise the character's own skill_id is used.
            frontSkillId = (frontSkillId <= 0) ? frontM.skill_id : frontSkillId;

            // Skills are appended front, bottom, top, so index 0 is front and index 1 is bottom,
            // or top when there is no bottom.
            m_ActiveSkills.Add(m_MstDtMng.GetSkillById(frontSkillId));

            if (m_UsrDtMng.Proxy.PuzzleCharacter.bottom != null)
            {
                MasterData.CharacterMaster bottomM = m_MstDtMng.GetCharaById(m_UsrDtMng.Proxy.PuzzleCharacter.bottom.id);
                int bottomSkillId = m_UsrDtMng.Proxy.PuzzleCharacter.bottom.override_skill_id;
                bottomSkillId = (bottomSkillId <= 0) ? bottomM.skill_id : bottomSkillId;
                m_ActiveSkills.Add(m_MstDtMng.GetSkillById(bottomSkillId));
            }

            if (m_UsrDtMng.Proxy.PuzzleCharacter.top != null)
            {
                MasterData.CharacterMaster topM = m_MstDtMng.GetCharaById(m_UsrDtMng.Proxy.PuzzleCharacter.top.id);
                int topSkillId = m_UsrDtMng.Proxy.PuzzleCharacter.top.override_skill_id;
                topSkillId = (topSkillId <= 0) ? topM.skill_id : topSkillId;
                m_ActiveSkills.Add(m_MstDtMng.GetSkillById(topSkillId));
            }

            if (supportM != null)
            {
                int supportSkillId = m_UsrDtMng.Proxy.PuzzleCharacter.support.override_skill_id;
                supportSkillId = (supportSkillId <= 0) ? supportM.skill_id : supportSkillId;
                m_PassiveSkill = m_MstDtMng.GetSkillById(supportSkillId);
            }
        }
    }

    /// <summary>
    /// リスト末尾に合致するスキルロジックを挿入
    /// </summary>
    private void SetupLogic()
    {
        // Replaces the factory made in Start; it is dropped again at the end since only this
        // method uses it.
        m_Factory = new SkillFactory();
        m_SkillLogics = new List<SkillBase>();
        int end = m_ActiveSkills.Count;
        for (int i = 0; i < end; i++)
        {
            // Logic order matches m_ActiveSkills, so index i is both the skill slot and later the
            // player index.
            m_SkillLogics.Add(m_Factory.CreateSkillLogic(FetchActiveSkill(i)));
        }
        // No passive master means no passive logic, which SetupPassive then skips.
        m_PassiveLogic = m_PassiveSkill == null ? null : m_Factory.CreatePassiveLogic(FetchPassiveSkill());
        m_Factory = null;
    }

    /// <summary>
    /// ロジック初期化準備
    /// </summary>
    private void PrepareLogic()
    {
        int end = m_ActiveSkills.Count;
        for (int i = 0; i < end; i++)
        {
            int skillLevel = 1;
            AvatarPosition pos = (AvatarPosition)i;
            // Without a bottom member, the index that casts to BOTTOM holds the top skill as
            // appended in FetchSkillFromCharacters, so it reads the top member's level.
            if (pos == AvatarPosition.BOTTOM && m_UsrDtMng.Proxy.PuzzleCharacter.bottom == null) pos = AvatarPosition.TOP;
            switch (pos)
            {
                case AvatarPosition.TOP:
                    skillLevel = m_UsrDtMng.Proxy.PuzzleCharacter.top.skill_lv;
                    break;
                case AvatarPosition.BOTTOM:
                    skillLevel = m_UsrDtMng.Proxy.PuzzleCharacter.bottom.skill_lv;
                    break;
                // Front and any other position use the front member's skill level.
                default:
                    skillLevel = m_UsrDtMng.Proxy.PuzzleCharacter.front.skill_lv;
                    break;
            }

            // Passing i as the player index makes SkillBase write GaugeMaxValue[i]; levels must be
            // 1 to 6 to match the level keys.
            m_SkillLogics[i].Prepare(m_ActiveSkills[i], skillLevel, i);
        }

        if (m_PassiveSkill != null)
        {
            m_PassiveLogic.Prepare(m_PassiveSkill, m_UsrDtMng.Proxy.PuzzleCharacter.support.skill_lv);
        }
    }

    /// <summary>
    /// アクティブスキルデータ取得
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private ActiveSkill FetchActiveSkill(int index)
    {
        ActiveSkill skill = new ActiveSkill();
        if (m_ActiveSkills != null)
        {
            // Only type and category cross over; the factory needs nothing else.
            skill.skill = m_ActiveSkills[index].type;
            skill.category = m_ActiveSkills[index].category;
        }
        return skill;
    }

    /// <summary>
    /// パッシブスキルデータ取得
    /// </summary>
    /// <returns></returns>
    private PassiveSkill FetchPassiveSkill()
    {
        PassiveSkill passive = new PassiveSkill();
        if (m_PassiveSkill != null)
        {
            passive.passive = m_PassiveSkill.type;
            passive.category = m_PassiveSkill.category;
        }
        return passive;
    }

    /// <summary>
    /// スキル用デバッグ表示を有効化する
    /// </summary>
    private void SetupDebugVisual()
    {
    }


    /// <summary>
    /// スキル使用可能の有無
    /// </summary>
    public void SkillSwitch(bool flag)
    {
        // Disabling the button component stops presses while the disable overlay shows the
        // opposite state.
        m_SkillButton.enabled = flag;
        m_SkillDisable.SetActive(!flag);
    }

    /// <summary>
    /// パッシブ処理を発動させる
    /// </summary>
    public void SetupPassive()
    {
        // Call after Start has prepared the logic, since passive Setup applies the prepared power;
        // without a passive this does nothing.
        if (m_PassiveLogic == null) return;

        m_PassiveLogic.Setup();
    }

    /// <summary>
    /// スキル使用時
    /// </summary>
    public void UseSkill()
    {
        // Skills are refused during a shuffle or after time has run out.
        if (ShuffleControl.IsInShuffle)
        {
            return;
        }

        if (PuzzleManager.instance.TimeProcessor.IsEnd())
        {
            return;
        }

        // スキルが取得できなかったので無効
        if (m_SkillLogics == null) return;

        // Counts accepted uses only; nothing here resets it.
        ActivatedTime++;

        // スキル演出中のタイマー更新を停止する
        PuzzleManager.instance.ComboProcessor.TimePause();

        IsInSkill = true;

        // CurrentPlayer must be below the number of prepared logics; it selects the slot prepared
        // with the same index.
        SkillBase skillLogic = m_SkillLogics[AvatarManager.instance.CurrentPlayer];
        // The callback may run after a cut-in delay, so the code after this call runs first and
        // IsInSkill stays true until the callback.
        skillLogic.Perform(() =>
        {
            // アクティブスキルが終了した時の予約
            if (PieceUtils.ShuffleCtrl != null)
            {
                // ここで初期化しないとスキル演出の直後でシャッフルが発動する
                PieceUtils.ShuffleCtrl.ResetAutoShuffleCheckTime();
            }

            // スキルが終了した
            IsInSkill = false;
            IsSkillMax = false;
            PuzzleManager.instance.ComboProcessor.TimeResume();
        });


        // Player 0 uses the front VFX param; 2, or 1 without a bottom member, maps to top and any
        // other index to bottom, with no voice if the master lookup fails.
        if (AvatarManager.instance.CurrentPlayer == 0)
        {
            GlobalVFXParam vfxParam = StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontVFXParam;
            vfxParam.Spot = VOICE_SPOT.SKILL_USE;
            AudioManager.PlayVoice(AudioConstants.GlobalVFX(vfxParam));
        }
        else
        {
            GlobalVFXParam vfxParam = new GlobalVFXParam();

            int enemyCharaId = 0;
            if (AvatarManager.instance.CurrentPlayer == 2 || StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.bottom == null)
            {
                enemyCharaId = StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.top.id;
            }
            else
            {
                enemyCharaId = StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.bottom.id;
            }
            MasterData.CharacterMaster enemyCM = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(enemyCharaId);

            if (enemyCM != null)
            {
                vfxParam.ControlId = enemyCM.control_id;
                // Rarity below 2 uses BELOW_SR voices; 2 and above use SR.
                vfxParam.Rarity = enemyCM.rarity < 2 ? VOICE_RARITY.BELOW_SR : VOICE_RARITY.SR;
                vfxParam.Spot = VOICE_SPOT.SKILL_USE;
                AudioManager.PlayVoice(AudioConstants.GlobalVFX(vfxParam));
            }
        }

        // 次のターゲットへバトンを渡す
        AvatarManager.instance.SetNextPlayer();

        // Fever is reset and the skill button disabled on each accepted use, before the skill
        // itself finishes.
        PuzzleManager.instance.FeverProcessor.ResetFever();
        SkillSwitch(false);
    }

    /// <summary>
    /// パズル画面の中で影響のない隠すピース群を表示するかどうかを切り替えるフラグ
    /// </summary>
    /// <param name="flag"></param>
    /// <returns>変更後のシェーディングレイヤー</returns>
    public int CoverUnaffctedPiece(bool flag)
    {
        // Only the return value changes: sortingOrder 10 returns 10 when showing and 9 when
        // hiding; the renderer's order itself is left as is.
        int sortingLayer = m_NoneSkillCover.sortingOrder;
        m_NoneSkillCover.enabled = flag;
        sortingLayer += (flag == false) ? -1 : 0;
        return sortingLayer;
    }

    void OnDestroy()
    {
        // Drops the logic objects together with this component.
        m_SkillLogics = null;
        m_PassiveLogic = null;
    }
}
