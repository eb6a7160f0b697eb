/*
 * Shows one character's details in a popup, picked by the master id passed in the data under "id".
 * Init reads that id and calls SetViewChar, which looks up the character, skill and user records
 * and fills the name, level and skill gauges, rarity, element, score bonus and either a full
 * avatar or a thumbnail. SetViewChar keeps those records in fields, and the click handlers reuse
 * them. So OnClickVoice and OnClickInfoSkill depend on Init having run with a positive id first.
 * Before the tutorial is done, a level-1 placeholder stands in for the user's own record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharaWindow : UIPopup
{
    public override void Init(Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
    {
        base.Init(_Data, _CallBackOnDone);

        // With no data the popup hides itself and returns before any id is read, so none of the
        // view is filled.
        if (m_Data == null)
        {
            Hide();
            return;
        }
        // The "id" entry must exist and hold a boxed int; a missing key or another boxed type
        // throws here.
        m_MasterId = (int)m_Data["id"];
        SetViewChar();
    }

    private void SetViewChar()
    {
        // nLvMAX counts how many of the skill level and the character level are at their cap (0, 1
        // or 2), and that count picks the max badge further down.
        int nExpThreshold;
        int nCurrentExp;
        var nLvMAX = 0;
        m_BtnChangeCharEvo.SetActive(false);
        // A zero or negative id skips the whole view setup; only the skill info button is hidden
        // then.
        if (0 < m_MasterId)
        {
            m_Cm = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(m_MasterId);
            if (StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone)
            {
                m_Uc = StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterByMasterId(m_MasterId);
            }
            else
            {
                // The placeholder starts at level 1, skill level 1 with no exp and no evolution,
                // and takes type, rarity and attribution from the master record.
                m_Uc = new ApiData.UserCharacter();
                m_Uc.id = 0;
                m_Uc.user_id = 0;
                m_Uc.level = 1;
                m_Uc.exp = 0;
                m_Uc.skill_level = 1;
                m_Uc.skill_exp = 0;
                m_Uc.master_id = m_MasterId;
                m_Uc.master_type = m_Cm.type;
                m_Uc.master_rare = m_Cm.rarity;
                m_Uc.master_attribution = m_Cm.attribution;
                m_Uc.evolution = 0;
            }
            m_Sm = StaticMonoBehaviour<MasterDataManager>.instance.GetSkillById(m_Cm.skill_id);
            m_Mode = m_Cm.type;

            m_MainTextName.text = m_Cm.name;
            // Attribution picks a row of m_ColorElement, and each 0–255 component is divided by
            // 255 for Unity's 0–1 colour range; an attribution outside rows 0–5 throws.
            m_ImgBgName.color = new Color(m_ColorElement[m_Cm.attribution, 0] / 255f, m_ColorElement[(m_Cm.attribution), 1] / 255f, m_ColorElement[(m_Cm.attribution), 2] / 255f, 1f);

            m_MainTextID.text = "ID:" + m_Cm.id;

            // Set Skill level
            m_MainTextNameSkill.text = m_Sm.name;
            m_LvSkill.Active(true).Setup(m_Uc.skill_level);
            // The exp tables give an exp total per level, and the gauge shows progress inside the
            // current level. Example: totals 100 at this level and 250 at the next with skill_exp
            // 160 give threshold 150, current 60, "90" remaining and a fill of 0.4.
            var SkillById1 = StaticMonoBehaviour<MasterDataManager>.instance.GetExpSkillByLevel(m_Uc.skill_level);
            var SkillById2 = StaticMonoBehaviour<MasterDataManager>.instance.GetExpSkillByLevel(m_Uc.skill_level + 1);
            if (m_Uc.skill_level < m_Sm.max_level)
            {

                nExpThreshold = SkillById2.exp - SkillById1.exp;
                nCurrentExp = m_Uc.skill_exp - SkillById1.exp;

                m_MainTextLvSkillNext.text = "あと " + (nExpThreshold - nCurrentExp);
                m_ImgGageLVSkill.fillAmount = (float)nCurrentExp / (float)nExpThreshold;

            }
            else
            {
                // A skill at its max level counts toward nLvMAX, and its gauge is shown full with
                // no remaining-exp text.
                nLvMAX++;
                m_MainTextLvSkillNext.text = string.Empty;
                m_ImgGageLVSkill.fillAmount = 1f;
            }
            m_MaxLVSkill.text = m_Sm.max_level.ToString();
            // set Char level
            m_LvChar.Active(true).Setup(m_Uc.level);
            m_MaxLV.text = m_Cm.max_level.ToString();
            // The master data decides the character level cap here; m_Cm.max_level is only shown
            // as text.
            if (StaticMonoBehaviour<MasterDataManager>.instance.IsFrontLevelMax(m_Uc.master_id, m_Uc.level))
            {
                nLvMAX++;
                m_MainTextLvNext.text = string.Empty;
                m_ImgGageLV.fillAmount = 1;
            }
            else
            {
                var CharacterById1 = StaticMonoBehaviour<MasterDataManager>.instance.GetExpFrontByLevel(m_Uc.level);
                var CharacterById2 = StaticMonoBehaviour<MasterDataManager>.instance.GetExpFrontByLevel(m_Uc.level + 1);
                // With no next-level row the gauge is shown full, but nLvMAX is not raised, so
                // this case does not show a max badge.
                if (CharacterById2 != null)
                {
                    nExpThreshold = CharacterById2.exp - CharacterById1.exp;
                    nCurrentExp = m_Uc.exp - CharacterById1.exp;

                    m_MainTextLvNext.text = "あと " + (nExpThreshold - nCurrentExp);
                    m_ImgGageLV.fillAmount = (float)nCurrentExp / (float)nExpThreshold;
                }
                else
                {
                    m_MainTextLvNext.text = string.Empty;
                    m_ImgGageLV.fillAmount = 1;
                }
            }
            // The badge depends only on the count: one maxed level shows the first badge, both
            // show the second, and none shows neither.
            if (nLvMAX == 1)
            {
                m_ImgLVMax1.SetActive(true);
                m_ImgLVMax2.SetActive(false);
            }
            else if (nLvMAX == 2)
            {
                m_ImgLVMax1.SetActive(false);
                m_ImgLVMax2.SetActive(true);
            }
            else
            {
                m_ImgLVMax1.SetActive(false);
                m_ImgLVMax2.SetActive(false);
            }

            // Exactly one rarity object is shown, the one whose index equals master_rare; a rarity
            // past the array shows none.
            for (int i = 0; i < m_ObjRare.Length; i++)
            {
                if (i == m_Uc.master_rare)
                {
                    m_ObjRare[i].SetActive(true);
                }
                else
                {
                    m_ObjRare[i].SetActive(false);
                }
            }

            // The bonus is level × score_bonus / 1000, truncated toward zero; for example, level
            // 10 with score_bonus 250 gives 2.5, shown as "+2".
            int EleBonus = (int)(m_Uc.level * (m_Cm.score_bonus * 0.001f));

            m_MainTextRateElement.text = string.Format("+{0:0}", EleBonus);
            for (int i = 0; i < m_ObjElement.Length; i++)
            {
                m_ObjElement[i].SetActive(false);
            }
            // All element objects are hidden first, so only the one indexed by the attribution
            // stays on.
            m_ObjElement[m_Uc.master_attribution].SetActive(true);

            // Mode 1 loads a full avatar on an element background; any other type shows a
            // thumbnail instead and never shows the voice button.
            if (m_Mode == 1)
            {
                foreach (Transform child in m_ObjBgCharaElement.transform)
                {
                    child.gameObject.SetActive(false);
                }
                // The element background child is found by its name, which is the attribution
                // number as a string.
                m_ObjBgCharaElement.transform.FindChild(m_Cm.attribution + "").gameObject.SetActive(true);

                // Evolution 1 selects the evolved avatar art; the clone is added under
                // m_BaseViewChar 116 units down.
                GameObject CharClone = CommonAvatarLoader.instance.LoadByMasterId(m_MasterId,AvatarType.PLAYER, m_Uc.evolution == 1, AVATAR_SIZE.LARGE);
                UIUtil.AddChild(m_BaseViewChar, CharClone, 0, -116f);

                // The voice button only appears when the voice set id contains "VFX".
                if (m_Cm.voice_set_id.Contains("VFX"))
                {
                    m_BtnVoice.SetActive(true);

                }
                else
                {
                    m_BtnVoice.SetActive(false);
                }
                // The helper labels replace the front label only after the tutorial, when this
                // character is the user's bottom or top character.
                if (StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone)
                {
                    if (m_MasterId == StaticMonoBehaviour<UserDataManager>.instance.Proxy.BottomChara)
                    {
                        m_ImgTxtFront.SetActive(false);
                        m_ImgTxtHelper1.SetActive(true);
                    }
                    else if (m_MasterId == StaticMonoBehaviour<UserDataManager>.instance.Proxy.TopChara)
                    {
                        m_ImgTxtFront.SetActive(false);
                        m_ImgTxtHelper2.SetActive(true);
                    }
                }
            }
            else
            {
                StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterGcThumbnailById(m_MasterId, m_ImgSupportChar);
                // The thumbnail is tinted opaque white so the sprite shows with its own colours.
                m_Color.r = m_Color.g = m_Color.b = m_Color.a = 1;
                m_ImgSupportChar.color = m_Color;
                m_BtnVoice.SetActive(false);

                m_ImgBgSupport.SetActive(true);
            }
            // The selected overlay is set to fully transparent white on every path that fills the
            // view.
            m_Color.r = m_Color.g = m_Color.b = 1;
            m_Color.a = 0;
            m_ImgViewCharSelected.color = m_Color;
        }
        else
        {
            m_Color.r = m_Color.g = m_Color.b = 0.0f;
            m_Color.a = 1;

            m_Color.r = m_Color.g = m_Color.b = 1;
            m_Color.a = 0;

            m_ObjBtnInfoSkill.SetActive(false);
        }
    }

    public void OnClickVoice()
    {
        // m_Mode and m_Cm come from SetViewChar, so this must not be called before a view with a
        // positive id has been set up.
        OnClickVoiceBtn((CharacterType)m_Mode, m_MasterId, m_Cm.rarity);
    }
    /// <summary>
    /// Static so it can be called without a window; types other than FRONT play nothing.
    /// </summary>
    public static void OnClickVoiceBtn(CharacterType type, int charaMasterId, int rarity)
    {
        if (type == CharacterType.FRONT)
        {
            var globalVfxParam = new GlobalVFXParam();
            globalVfxParam.ControlId = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(charaMasterId).control_id;

            // Range's upper bound is exclusive for ints, so spots run from 1 to GACHA_SKILL, the
            // last spot, and value 0 is never chosen.
            var randomValue = UnityEngine.Random.Range(1, (int)VOICE_SPOT.GACHA_SKILL + 1);
            globalVfxParam.Spot = (VOICE_SPOT)randomValue;
            // Rarities below SR use the below-SR voice; SR and above use the SR one.
            globalVfxParam.Rarity = (rarity < (int)RARITY.SR) ? VOICE_RARITY.BELOW_SR : VOICE_RARITY.SR;
            AudioManager.PlayVoice(AudioConstants.GlobalVFX(globalVfxParam));
        }

    }
    /// <summary>
    /// Opens the skill info popup. It reloads the character and skill records but takes the skill
    /// level from m_Uc, which SetViewChar filled.
    /// </summary>
    public void OnClickInfoSkill()
    {
        m_Cm = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(m_MasterId);
        m_Sm = StaticMonoBehaviour<MasterDataManager>.instance.GetSkillById(m_Cm.skill_id);
        Dictionary<string, object> m_Background = new Dictionary<string, object>();
        m_Background["nameSkill"] = m_Sm.name;
        m_Background["detailSkill"] = m_Sm.description;
        // Skill levels 1 to 6 each pick their own charge and power fields, and the power value
        // replaces "#" in power_text.
        switch (m_Uc.skill_level)
        {
            case 1:
                m_Background["need"] = m_Sm.lv1_charge + "ブロック";
                m_Background["result"] = m_Sm.power_text.Replace("#", m_Sm.lv1_power.ToString());
                break;
            case 2:
                m_Background["need"] = "" + m_Sm.lv2_charge + "ブロック";
                m_Background["result"] = m_Sm.power_text.Replace("#", m_Sm.lv2_power.ToString());
                break;
            case 3:
                m_Background["need"] = "" + m_Sm.lv3_charge + "ブロック";
                m_Background["result"] = m_Sm.power_text.Replace("#", m_Sm.lv3_power.ToString());
                break;
            case 4:
                m_Background["need"] = "" + m_Sm.lv4_charge + "ブロック";
                m_Background["result"] = m_Sm.power_text.Replace("#", m_Sm.lv4_power.ToString());
                break;
            case 5:
                m_Background["need"] = "" + m_Sm.lv5_charge + "ブロック";
                m_Background["result"] = m_Sm.power_text.Replace("#", m_Sm.lv5_power.ToString());
                break;
            case 6:
                m_Background["need"] = "" + m_Sm.lv6_charge + "ブロック";
                m_Background["result"] = m_Sm.power_text.Replace("#", m_Sm.lv6_power.ToString());
                break;
        }

        // The check runs on the built text, so a zero charge is recognised only through the exact
        // "0ブロック" string and is then replaced by the always-active text.
        if ((string)m_Background["need"] == "0ブロック")
        {
            m_Background["need"] = "常に発動";
        }
        UIManager.ShowPopup("PopupInfoSkill", m_Background);
    }

    [SerializeField]
    private GameObject m_WindowChar;
    [SerializeField]
    private GameObject[] m_ObjRare = new GameObject[3];
    [SerializeField]
    private GameObject m_ImgBgSupport;
    [SerializeField]
    private GameObject m_ImgTxtFront;
    [SerializeField]
    private GameObject m_ImgTxtHelper1;
    [SerializeField]
    private GameObject m_ImgTxtHelper2;

    /* Name block */
    [SerializeField]
    private Image m_ImgBgName;
    [SerializeField]
    private Text m_MainTextName;
    [SerializeField]
    private Text m_MainTextID;
    [SerializeField]
    private Text m_MainTextLvNext;
    [SerializeField]
    private LevelStarWidget m_LvChar;
    [SerializeField]
    private Image m_ImgGageLV;

    /* Char Skill Block */
    [SerializeField]
    private Text m_MainTextNameSkill;
    [SerializeField]
    private Text m_MainTextLvSkillNext;
    [SerializeField]
    private LevelStarWidget m_LvSkill;
    [SerializeField]
    private Image m_ImgGageLVSkill;
    [SerializeField]
    private GameObject m_ObjBtnInfoSkill;
    /* Char Rate Block*/

    [SerializeField]
    private Text m_MainTextRateElement;


    [SerializeField]
    private GameObject[] m_ObjElement = new GameObject[6];

    [SerializeField]
    private Image m_ImgElement;

    [SerializeField]
    private Image m_ImgBgChar;
    [SerializeField]
    private GameObject m_BaseViewChar;
    [SerializeField]
    private Image m_ImgSupportChar;
    [SerializeField]
    private GameObject m_BtnChangeCharEvo;
    [SerializeField]
    private Image m_ImgViewCharSelected;

    [SerializeField]
    private GameObject m_ObjBgCharaElement;

    [SerializeField]
    private GameObject m_BtnVoice;
    [SerializeField]
    private GameObject m_ImgLVMax1;
    [SerializeField]
    private GameObject m_ImgLVMax2;
    [SerializeField]
    private Text m_MaxLV;
    [SerializeField]
    private Text m_MaxLVSkill;

    /// <summary>
    /// These three records are filled by SetViewChar and read again by the click handlers.
    /// </summary>
    private MasterData.CharacterMaster m_Cm;
    private MasterData.SkillMaster m_Sm;
    private ApiData.UserCharacter m_Uc;

    /// <summary>
    /// A scratch colour, reset before each image it is assigned to.
    /// </summary>
    private Color m_Color;
    private int m_MasterId;
    /// <summary>
    /// A copy of the character master's type, used to choose the view layout and cast to
    /// CharacterType for voice playback.
    /// </summary>
    private int m_Mode;

    /// <summary>
    /// One row per attribution index, holding red, green and blue on a 0–255 scale.
    /// </summary>
    private float[,] m_ColorElement = new float[,]{
                                          {219,52,129 },
                                          {49,211,171},
                                          { 231, 149,60},
                                          {54 ,130,218 },
                                          {  136, 207, 56 },
                                          {126, 55, 210 } };

}
