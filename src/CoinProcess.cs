/*
 * Accumulates puzzle coins in thousandths and shows the rounded whole amount on CoinLabel. A
 * normal piece adds 400, a coin piece adds 2000 and also plays the coin effect, and FinalCoin adds
 * a percentage bonus on top of the total. Every change goes through AddCoin(int), which refreshes
 * the label.
 */
using UnityEngine;

/// <summary>
/// パズルのコイン処理
/// </summary>
public class CoinProcess : MonoBehaviour {

    #region Constants
    private const int COIN_PER_PIECE = 400;
    private const int COIN_PER_COIN_PIECE = 2000;
    #endregion

    #region Variables
    public NumberManager CoinLabel;
    private int m_Coin;
    #endregion
    
    #region Local properties
    public int Coin
    {
        get
        {
            return m_Coin;
        }
    }

    public int TotalCoin
    {
        get
        {
            // Stored units are thousandths, so 2400 stored reads as 2.
            return Mathf.RoundToInt((float) m_Coin * 0.001f);
        }
    }
    #endregion

    #region Local methods
    private void Awake()
    {
        UpdateLabel();
    }

    private void UpdateLabel()
    {
        CoinLabel.Value = Mathf.RoundToInt((float)m_Coin * 0.001f);
    }

    public void AddCoin(PIECE_CATEGORY category)
    {
        int amount = (category == PIECE_CATEGORY.COIN) ? COIN_PER_COIN_PIECE : COIN_PER_PIECE;
        // Only the coin-piece amount is larger than the per-piece amount, so this picks out coin
        // pieces.
        if (amount > COIN_PER_PIECE)
        {
            PuzzleManager.instance.EffectManager.ShowCoinEffect();
        }

        AddCoin(amount);
    }

    public void FinalCoin()
    {
        // A CoinUpPercent of 50 gives a multiplier of 0.5, so 4000 stored gains 2000 and becomes
        // 6000.
        float multiplier = (float)(PuzzleManager.instance.DataManager.CoinUpPercent * 0.01); 
        AddCoin(Mathf.RoundToInt((float) m_Coin*multiplier));
    }
    
    public void AddCoin(int coin)
    {
        m_Coin = m_Coin + coin;
        UpdateLabel();
    }
    #endregion
}
