/*
 * Adds a flat per-piece bonus from the player's party characters. The constructor reads the front,
 * support, bottom and top slots from the user proxy and looks each one up in master data for its
 * level, score_bonus and attribute. Calculate then sums level times score_bonus for every slot
 * whose attribute equals the cleared piece's type, and Dump prints the front and support figures
 * scaled by 0.001.
 */
using UnityEngine;

public class FormulaCharacter : FormulaBase
{
    /// <summary>
    /// Validate adds 1 for the front and 2 for the support, so a type matching both sums to 3,
    /// which is BOTH.
    /// </summary>
    enum AttributeResult
    {
        NONE    = 0,
        FRONT   = 1,
        SUPPORT = 2,
        BOTH    = 3
    }

    PIECE_TYPE      m_FrontAttr;
    PIECE_TYPE      m_TopAttr;
    PIECE_TYPE      m_BotAttr;
    PIECE_TYPE      m_SupportAttr;

    int             m_FrontLv;
    int             m_FrontScoreBonus;

    int             m_SupportLv;
    int             m_SupportScoreBonus;

    int             m_BotLv;
    int             m_BotScoreBonus;

    int             m_TopLv;
    int             m_TopScoreBonus;

    public FormulaCharacter()
    {
        SetupFrontAttr();
        SetupSupportAttr();
        SetupBottomAttr();
        SetupTopAttr();
    }

    private void SetupFrontAttr()
    {
        // The front slot is read without a null check, so a front character must be present.
        int id = m_Proxy.PuzzleCharacter.front.id;
        MasterData.CharacterMaster charaMaster = m_MasterDataManager.GetCharaById(id);

        m_FrontLv = m_Proxy.PuzzleCharacter.front.chara_lv;
        m_FrontScoreBonus = charaMaster.score_bonus;
        m_FrontAttr = (PIECE_TYPE)charaMaster.attribution;
    }

    private void SetupSupportAttr()
    {
        // A missing slot leaves its level and bonus at 0, so it adds nothing in Calculate even if
        // its default attribute happens to match.
        if (m_Proxy.PuzzleCharacter.support == null)
        {
            return;
        }

        int id = m_Proxy.PuzzleCharacter.support.id;
        MasterData.CharacterMaster charaMaster = m_MasterDataManager.GetCharaById(id);

        m_SupportLv = m_Proxy.PuzzleCharacter.support.chara_lv;
        m_SupportAttr = (PIECE_TYPE)charaMaster.attribution;
        m_SupportScoreBonus = charaMaster.score_bonus;
    }

    private void SetupBottomAttr()
    {
        if (m_Proxy.PuzzleCharacter.bottom == null)
        {
            return;
        }

        int id = m_Proxy.PuzzleCharacter.bottom.id;
        MasterData.CharacterMaster charaMaster = m_MasterDataManager.GetCharaById(id);

        m_BotLv = m_Proxy.PuzzleCharacter.bottom.chara_lv;
        m_BotScoreBonus = charaMaster.score_bonus;
        m_BotAttr = (PIECE_TYPE)charaMaster.attribution;
    }

    private void SetupTopAttr()
    {
        if (m_Proxy.PuzzleCharacter.top == null)
        {
            return;
        }

        int id = m_Proxy.PuzzleCharacter.top.id;
        MasterData.CharacterMaster charaMaster = m_MasterDataManager.GetCharaById(id);

        m_TopLv = m_Proxy.PuzzleCharacter.top.chara_lv;
        m_TopScoreBonus = charaMaster.score_bonus;
        m_TopAttr = (PIECE_TYPE)charaMaster.attribution;
    }

    public override double Calculate()
    {
        double score = 0;

        if (m_Type == PIECE_TYPE.NONE)
        {
            return score;
        }

        // Front and support go through Validate, while bottom and top are checked separately
        // below, so one piece type can collect all four bonuses.
        switch (Validate(m_Type))
        {
            case AttributeResult.NONE:
                break;
            case AttributeResult.FRONT:
                // Example: front level 10 with score_bonus 50 gives 500, which Dump shows as 0.5.
                score = CharacterBonus(m_FrontLv, m_FrontScoreBonus);
                break;
            case AttributeResult.SUPPORT:
                score = CharacterBonus(m_SupportLv, m_SupportScoreBonus);
                break;
            case AttributeResult.BOTH:
                score = CharacterBonus(m_FrontLv,   m_FrontScoreBonus);
                score += CharacterBonus(m_SupportLv, m_SupportScoreBonus);
                break;
            default:
                break;
        }

        if (m_Type == m_BotAttr)
        {
            score += CharacterBonus(m_BotLv, m_BotScoreBonus);
        }

        if (m_Type == m_TopAttr)
        {
            score += CharacterBonus(m_TopLv, m_TopScoreBonus);
        }

        return score;
    }

    /// <summary>
    /// The int score_bonus widens to float, and the product stays in the master data's integer
    /// scale.
    /// </summary>
    private float CharacterBonus(int lv, float scoreBonus)
    {
        return lv * scoreBonus;
    }

    /// <summary>
    /// A match on the support only gives 2, which is SUPPORT; no match gives 0, which is NONE.
    /// </summary>
    private AttributeResult Validate(PIECE_TYPE type)
    {
        int result = 0;

        if (type == m_FrontAttr)
        {
            result++;
        }

        if (type == m_SupportAttr)
        {
            result += 2;
        }

        return (AttributeResult)result;
    }

    public override string Dump()
    {
        string dump = "キャラースコアボーナス\n";
        string appendAttr = "フロント属性:{0} サポート属性:{1}\n";
        dump += string.Format(appendAttr, m_FrontAttr, m_SupportAttr);

        string appendLv = "フロントlv:{0} サポートlv:{1}\n";
        dump += string.Format(appendLv, m_FrontLv, m_SupportLv);

        string appendScoreBonus = "フロントボーナス:{0} サポートボーナス:{1}\n";
        // The bonuses and the formula lines are scaled by 0.001 for display only; Calculate
        // returns the unscaled value.
        dump += string.Format(appendScoreBonus, m_FrontScoreBonus * FormulaBase.INT_TO_FLOAT_OFFSET, m_SupportScoreBonus * FormulaBase.INT_TO_FLOAT_OFFSET);

        string append = "計算式(フロント) : {0}駒を消すと　totalScore += {1}\n";
        dump += string.Format(append, m_FrontAttr, CharacterBonus(m_FrontLv, m_FrontScoreBonus) * FormulaBase.INT_TO_FLOAT_OFFSET);

        // The support line is printed only when a support attribute is set; bottom and top never
        // appear in the dump.
        if (m_SupportAttr != PIECE_TYPE.NONE)
        {
            append = "計算式(サポート) : {0}駒を消すと　totalScore += {1}\n";
            dump += string.Format(append, m_SupportAttr, CharacterBonus(m_SupportLv, m_SupportScoreBonus) * FormulaBase.INT_TO_FLOAT_OFFSET);
        }

        return dump;
    }
}
