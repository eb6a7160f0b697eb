/*
 * Abstract base for score formulas. Its constructor caches the master data manager and the user
 * data proxy from their singletons before any subclass constructor runs. Setup must then store the
 * piece type, category and running score that Calculate reads.
 */
using System;

public abstract class FormulaBase : Base.Object
{
    protected const int FLOAT_TO_INT_OFFSET = 1000;
    protected const float INT_TO_FLOAT_OFFSET = 0.001f;

    protected MasterDataManager m_MasterDataManager;
    protected UserDataProxy m_Proxy;
    protected PIECE_TYPE m_Type;
    protected PIECE_CATEGORY m_Category;
    protected double m_CurrentScore;
    protected float m_SpecialBonus;

    public abstract double Calculate();
    public abstract string Dump();

    public FormulaBase()
    {
        m_MasterDataManager = StaticMonoBehaviour<MasterDataManager>.instance;
        m_Proxy = StaticMonoBehaviour<UserDataManager>.instance.Proxy;

        // Only a FormulaSpecialBonus instance loads the advent bonus, scaled by 0.001, so a stored
        // 1500 becomes 1.5; without advent data it stays 0.
        if (GetType() == typeof(FormulaSpecialBonus))
        {
            SetupSpecialBonus();
        }
    }

    /// <summary>
    /// スペシャルボーナスのセットアップ
    /// </summary>
    private void SetupSpecialBonus()
    {
        var advent = PuzzleDataManager.AdventData;

        if (advent != null)
        {
            m_SpecialBonus = advent.specialBonus * INT_TO_FLOAT_OFFSET;
        }
    }

    public void Setup(PIECE_TYPE type, PIECE_CATEGORY cat, double currentScore)
    {
        m_Type          = type;
        m_Category      = cat;
        m_CurrentScore  = currentScore;
    }
}
