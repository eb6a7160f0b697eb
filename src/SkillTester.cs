/*
 * Test hook that, when present, supplies the skill masters SkillProcess uses instead of character
 * data. Awake keeps the object across scene loads, and Start publishes it through Instance and
 * builds one active and one support SkillMaster from the public fields. Because Instance is set in
 * Start rather than Awake, a SkillProcess whose Start runs earlier in the same frame still sees
 * null and reads real character data.
 */
using ApiData;
using MasterData;
using UnityEngine;

public class SkillTester : MonoBehaviour
{
    /// <summary>
    /// Only set in Start and never cleared, so once set it stays in effect for later scenes.
    /// </summary>
    public static SkillTester Instance { get; private set; }

    // テスト用のスキル成長武装
    public int S_lv1_charge;
    /// <summary>
    /// Charge values copied into the support master; passive logic reads only the power keys.
    /// </summary>
    public int S_lv2_charge;
    public int S_lv3_charge;
    public int S_lv4_charge;
    public int S_lv5_charge;
    public int S_lv6_charge;

    // テスト用のスキル
    public bool IsUse_FrontSkill = true;

    public string name = "3列消し";
    public int launch_conditions = 1;       // アクティブ・パッシブの区別
    /// <summary>
    /// Type 1 indexes SKILLS in SkillFactory, selecting RANDOM_BURST; category 2 must be a defined
    /// member of it.
    /// </summary>
    public int type = 1;
    public int category = 2;
    public int max_level = 6;
    /// <summary>
    /// Each lvN_charge becomes the gauge maximum at that level before charge-up; at level 3 the
    /// maximum starts at 80.
    /// </summary>
    public int lv1_charge = 86;             // 最大ゲージ（テストの場合スキルを使いやすくするために小さくしたりする）
    public int lv2_charge = 83;             // 最大ゲージ（テストの場合スキルを使いやすくするために小さくしたりする）
    public int lv3_charge = 80;             // 最大ゲージ（テストの場合スキルを使いやすくするために小さくしたりする）
    public int lv4_charge = 77;             // 最大ゲージ（テストの場合スキルを使いやすくするために小さくしたりする）
    public int lv5_charge = 74;             // 最大ゲージ（テストの場合スキルを使いやすくするために小さくしたりする）
    public int lv6_charge = 71;             // 最大ゲージ（テストの場合スキルを使いやすくするために小さくしたりする）
    /// <summary>
    /// Each lvN_power becomes m_Power at that level; every level here gives 3.
    /// </summary>
    public int lv1_power = 3;
    public int lv2_power = 3;
    public int lv3_power = 3;
    public int lv4_power = 3;
    public int lv5_power = 3;
    public int lv6_power = 3;

    // テスト用のサポートスキル
    public bool IsUse_SupportSkill = true;

    public string S_name = "時間延長Ⅱ";            // テスト用、本体スキル名
    public int S_launch_conditions = 2;       // アクティブ・パッシブの区別
    /// <summary>
    /// S_type 1 selects TIME_PASSIVE from PASSIVES; S_category 1 must be a defined member of it.
    /// </summary>
    public int S_type = 1;
    public int S_category = 1;
    public int S_max_level = 6;
    /// <summary>
    /// PassiveBase reads these as m_Power; at level 4 the support skill gets 8.
    /// </summary>
    public int S_lv1_power = 5;                     // スキルレベル1の威力
    public int S_lv2_power = 6;                     // スキルレベル2の威力
    public int S_lv3_power = 7;                     // スキルレベル3の威力
    public int S_lv4_power = 8;                     // スキルレベル4の威力
    public int S_lv5_power = 9;                     // スキルレベル5の威力
    public int S_lv6_power = 10;                    // スキルレベル6の威力

    /// <summary>
    /// When IsUse_FrontSkill is set, SkillProcess adds FrontCharaMaster for each party slot
    /// present; SupportCharaMaster becomes the passive when IsUse_SupportSkill is set.
    /// </summary>
    public SkillMaster FrontCharaMaster;
    public SkillMaster SupportCharaMaster;

    void Awake()
    {
        // Keeps the tester and its Instance alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
    }

    // Use this for initialization
    void Start()
    {
        Instance = this;

        // Each master takes the field values as they are at Start, so later field edits do not
        // reach it.
        FrontCharaMaster = new SkillMaster();
        FrontCharaMaster.launch_conditions = this.launch_conditions;
        FrontCharaMaster.name = this.name;
        FrontCharaMaster.type = this.type;
        FrontCharaMaster.category = this.category;
        FrontCharaMaster.max_level = this.max_level;
        FrontCharaMaster.lv1_charge = this.lv1_charge;
        FrontCharaMaster.lv2_charge = this.lv2_charge;
        FrontCharaMaster.lv3_charge = this.lv3_charge;
        FrontCharaMaster.lv4_charge = this.lv4_charge;
        FrontCharaMaster.lv5_charge = this.lv5_charge;
        FrontCharaMaster.lv6_charge = this.lv6_charge;
        FrontCharaMaster.lv1_power = this.lv1_power;
        FrontCharaMaster.lv2_power = this.lv2_power;
        FrontCharaMaster.lv3_power = this.lv3_power;
        FrontCharaMaster.lv4_power = this.lv4_power;
        FrontCharaMaster.lv5_power = this.lv5_power;
        FrontCharaMaster.lv6_power = this.lv6_power;

        SupportCharaMaster = new SkillMaster();
        SupportCharaMaster.launch_conditions = this.S_launch_conditions;
        SupportCharaMaster.name = this.S_name;
        SupportCharaMaster.type = this.S_type;
        SupportCharaMaster.category = this.S_category;
        SupportCharaMaster.max_level = this.S_max_level;
        SupportCharaMaster.lv1_charge = this.S_lv1_charge;
        SupportCharaMaster.lv2_charge = this.S_lv2_charge;
        SupportCharaMaster.lv3_charge = this.S_lv3_charge;
        SupportCharaMaster.lv4_charge = this.S_lv4_charge;
        SupportCharaMaster.lv5_charge = this.S_lv5_charge;
        SupportCharaMaster.lv6_charge = this.S_lv6_charge;
        SupportCharaMaster.lv1_power = this.S_lv1_power;
        SupportCharaMaster.lv2_power = this.S_lv2_power;
        SupportCharaMaster.lv3_power = this.S_lv3_power;
        SupportCharaMaster.lv4_power = this.S_lv4_power;
        SupportCharaMaster.lv5_power = this.S_lv5_power;
        SupportCharaMaster.lv6_power = this.S_lv6_power;
    }
}
