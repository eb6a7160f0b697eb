/*
 * Plays one gacha result effect. SetParam records the handler, trigger name and skill-up count,
 * plays a rarity sound, and lays out either a supplied character object with a voice line or the
 * fixed character images. Update waits a set number of frames, optionally refills the skill-up
 * sprite slots, and fires the stored Animator trigger. The gauge methods show experience going
 * from old to new values, and OnClick closes the effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaResultEffectManager : MonoBehaviour
{
    [SerializeField]
    private GameObject m_ObjExpGage;
    [SerializeField]
    private GameObject m_ObjCharacterImg;
    [SerializeField]
    private GameObject m_ObjCharacterWhite;
    [SerializeField]
    private GameObject m_ObjCharacterBlack;
    [SerializeField]
    private Image m_CharacterWhite;
    [SerializeField]
    private Image m_CharacterBlack;
    [SerializeField]
    private GameObject m_CharacterSkill;

    /// <summary>
    /// Kept from the first non-null handler passed to SetParam; its presence selects the slot-1
    /// sprite and size and decides what OnClick does on close.
    /// </summary>
    GachaResultHandler m_Grh;
    ExpGageManager m_ExpGageManager;
    TypeExp m_TypeExp;
    int m_LvOld;
    int m_LvNew;
    int m_ExpOld;
    int m_ExpNew;
    int m_NumSkillUp;

    string m_State;
    int m_Wait = -1;
    bool m_SetSprite;
    // Use this for initialization
    void Start () {
    }
	
    // Update is called once per frame
    void Update () {
        // Counts 0 up to 10, one step per frame, so the trigger fires on the eleventh Update after
        // SetParam.
        if(0 <= m_Wait)
        {
            if (m_Wait < 10)
            {
                m_Wait++;
            }
            else
            {
                if(m_SetSprite)
                {
                    // Skill-up slots are children named "1", "2" and so on; slots after the first
                    // copy the ball and flash sprites of slot 1.
                    for(int i = 0; i < m_NumSkillUp;i++)
                    {
                        if(0 == i)
                        {
                            if (null != m_Grh)
                            {
                                m_CharacterSkill.transform.FindChild("1").GetComponent<Image>().sprite = m_CharacterBlack.sprite;
                            }
                        }else{
                            m_CharacterSkill.transform.FindChild((i+1).ToString()).GetComponent<Image>().sprite = m_CharacterSkill.transform.FindChild("1/ball").GetComponent<Image>().sprite;
                            m_CharacterSkill.transform.FindChild((i+1).ToString()+"/flash").GetComponent<Image>().sprite = m_CharacterSkill.transform.FindChild("1/flash").GetComponent<Image>().sprite;
                        }
                    }
                }

                this.gameObject.GetComponent<Animator>().SetTrigger(m_State);
                m_Wait = -1;
            }
        }
    }

    public void SetParam(int id_char, GachaResultHandler grh, string state, int numCharSkillup)
    {
        SetParam (id_char, grh, state, numCharSkillup, null, null);
    }

    public void SetParam(int id_char, GachaResultHandler grh, string state, int numCharSkillup, GameObject obj, Sprite spr)
    {
        if (null != grh)
        {
            m_Grh = grh;
        }
        m_NumSkillUp = numCharSkillup;
        m_State = state;
        MasterData.CharacterMaster character = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(id_char);

        if (character != null) {
            // Rarity 2 and rarity 1 each get their own jingle and any other value gets the normal
            // one; no sound plays if the character id is not found.
            if (character.rarity == 2) {
                AudioManager.PlayEffect (AudioConstants.SE (SE.S_RARE_JG), 1.0f, 128);
            } else if (character.rarity == 1) {
                AudioManager.PlayEffect (AudioConstants.SE (SE.RARE_JG), 1.0f, 128);
            } else {
                AudioManager.PlayEffect (AudioConstants.SE (SE.NORMAL_JG), 1.0f, 128);
            }
        }

        if (null != obj)
        {
            obj.transform.SetParent(m_ObjCharacterImg.transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;

            // スパークスプライトを設定
            for(int i = 0; i < numCharSkillup;i++)
            {
                if(0 == i){
                    m_CharacterSkill.transform.FindChild("1").GetComponent<Image>().sprite = spr;
                }else{
                    m_CharacterSkill.transform.FindChild((i+1).ToString()).GetComponent<Image>().sprite = m_CharacterSkill.transform.FindChild("1/ball").GetComponent<Image>().sprite;
                    m_CharacterSkill.transform.FindChild((i+1).ToString()+"/flash").GetComponent<Image>().sprite = m_CharacterSkill.transform.FindChild("1/flash").GetComponent<Image>().sprite;
                }
            }

            // キャラボイス
            GlobalVFXParam param = new GlobalVFXParam();

            if (character != null) {
                param.ControlId = character.control_id;
                // Rarity below 2 maps to the below-SR voice set, and 2 or above maps to SR.
                param.Rarity = character.rarity < 2 ? VOICE_RARITY.BELOW_SR : VOICE_RARITY.SR;

                // A trigger name containing "Skill" or "LvUp" (case-sensitive) gets the skill
                // voice; any other name gets the new-character voice.
                if (state.Contains ("Skill") || state.Contains ("LvUp")) {
                    param.Spot = VOICE_SPOT.GACHA_SKILL;
                } else {
                    param.Spot = VOICE_SPOT.GACHA_NEW;
                }

                AudioManager.PlayVoice (AudioConstants.GlobalVFX (param), 1.0f);
            }
        }
        else
        {
            // Makes Update rewrite the skill-up slot sprites once the frame wait ends.
            m_SetSprite = true;

            // スパークスプライトを設定
            if (null != m_Grh) { 
                // With a handler, slot 1 is sized like the character image and gets its sprite
                // later in Update; without one, it becomes a 160x160 slot that is given spr at
                // once.
                m_CharacterSkill.transform.FindChild("1").gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(189,314);
            }
            else
            {
                m_CharacterSkill.transform.FindChild("1").gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(160,160);
                m_CharacterSkill.transform.FindChild("1").GetComponent<Image>().sprite = spr;
            }

            // Resets the image tint to opaque white and gives the white and black overlays the
            // same size, unit scale and centred position.
            m_ObjCharacterImg.GetComponent<Image>().color = new Color(1, 1, 1, 1);

            m_ObjCharacterImg.GetComponent<RectTransform>().sizeDelta = new Vector2(189,314);
            m_ObjCharacterImg.transform.localScale = Vector3.one;

            m_ObjCharacterWhite.gameObject.transform.localScale = Vector3.one;
            m_ObjCharacterBlack.gameObject.transform.localScale = Vector3.one;

            m_ObjCharacterWhite.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(189,314);
            m_ObjCharacterBlack.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(189,314);

            m_ObjCharacterImg.transform.localPosition = Vector3.zero;

            m_ObjCharacterWhite.gameObject.transform.localPosition = Vector3.zero;

            m_ObjCharacterBlack.gameObject.transform.localPosition = Vector3.zero;
        }
        m_Wait = 0;
    }

    public void SetParamGage(TypeExp type, int lv_old, int lv_new, int exp_old, int exp_new)
    {
        // Shows the gauge at the old level and experience; ExecProcGageSkill later passes both old
        // and new values, so this must run first to set m_ExpGageManager.
        m_ObjExpGage.SetActive(true);
        m_ExpGageManager = m_ObjExpGage.GetComponent<ExpGageManager>();
        m_TypeExp = type;
        m_LvOld = lv_old;
        m_LvNew = lv_new;
        m_ExpOld = exp_old;
        m_ExpNew = exp_new;
        m_ExpGageManager.SetData(m_TypeExp, m_LvOld, m_ExpOld);
    }

    public void ExecProcGageSkill()
    {
        m_ExpGageManager.SetData(m_TypeExp, m_LvOld, m_LvNew, m_ExpOld, m_ExpNew, false);
    }

    public void OnClick()
    {
        // Read before Destroy; Destroy waits until the end of the frame, so the lines after it
        // still run.
        bool isPartyScene = SceneDirector.instance.IsSameScene(Scenes.PARTYSELECT);

        if(StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone){
            UIManager.DrawShareMenu(true, true, isPartyScene);
        }

        Destroy(this.gameObject);
        // With a handler, closing only flags it as finished; without one, the share menu is drawn
        // whether or not the tutorial is done.
        if (null != m_Grh)
        {
            m_Grh.m_FinishEffect = true;
        }
        else
        {
            UIManager.DrawShareMenu(true, true, isPartyScene);
        }
    }
}
