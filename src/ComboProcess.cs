/*
 * Counts consecutive combos, shows the count with a sound and an animation once it passes one, and
 * keeps the best count reached. AddComboCount raises the count and restarts a keep-alive timer.
 * Update adds smoothed frame time to that timer and zeroes the count once it reaches
 * PuzzleDataManager.ComboAllowTime. Update skips this while this object or the puzzle timer is
 * paused. m_ChangeComboText gates SetComboNum, so the display and sound update only after the
 * count has been marked as changed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// コンボ処理
/// </summary>
public class ComboProcess : MonoBehaviour
{
    public GameObject ComboParent;
    private bool m_ChangeComboText;
    //コンボを次のピースを落とす前に継続するための時間
    private float comboKeepTime = 0.0f;
    private int m_ComboCount;
    private int m_MaxCombo;
    public NumberManager ComboCntLabel;
    public Animator ComboCntAnim;
    public bool IsPaused { get; private set; }

    public int Max
    {
        get
        {
            return m_MaxCombo;
        }
    }

    public int Combo
    {
        get
        {
            return m_ComboCount;
        }
    }

    /// <summary>
    /// Clears only the current count; the maximum and the displayed board are left as they are.
    /// </summary>
    public void Reset()
    {
        m_ComboCount = 0;
    }

    // コンボ変数取得
    public void AddComboCount()
    {
        m_ComboCount++;
        m_ChangeComboText = true;
        SetComboNum();
        // The timer restarts at one frame's delta rather than zero.
        comboKeepTime = Time.deltaTime;
    }

    /// <summary>
    /// コンボボードを表示する
    /// </summary>
    // Use this for initialization
    void Awake()
    {
        m_ComboCount = 0;
        m_ChangeComboText = true;
        SetComboNum();
    }

    /// <summary>
    /// コンボカウント処理
    /// </summary>
    void Update()
    {
        // Check game is paused
        if(IsPaused) return;

        // Check time is paused
        if (PuzzleManager.instance.TimeProcessor.IsPaused)
        {
            return;
        }
        //コンボ継続処理
        RefreshComboCount();
    }

    public void TimePause()
    {
        // Check is already paused
        if(IsPaused) return;
        IsPaused = true;
    }

    public void TimeResume()
    {
        // Check is already false
        if(IsPaused == false) return;
        IsPaused = false;
        // Resuming restarts the keep-alive window, so a combo gets a full window again after a
        // pause.
        comboKeepTime = Time.deltaTime;
    }

    /// <summary>
    /// コンボ継続処理
    /// </summary>
    private void RefreshComboCount()
    {
        comboKeepTime += Time.smoothDeltaTime;
        if (comboKeepTime >= PuzzleDataManager.ComboAllowTime)
        {
            // Once the window has expired, this runs every frame until the next combo; with the
            // count already zero it only hides the board again.
            m_ComboCount = 0;
            m_ChangeComboText = true;
            SetComboNum();
        }
    }

    /// <summary>
    /// コンボカウント設定
    /// </summary>
    private void SetComboNum()
    {
        if (m_ChangeComboText)
        {
            //現在の消した数と最大数を表示している部分の更新　
            //5以上の分はCombo5を流用
            if (m_ComboCount > 1)
            {
                // Counts 2 to 4 map onto SE entries counted from PZ_COMBO_1: a count of 3 gives
                // PZ_COMBO_1 + 2, and a count of 2 gives PZ_COMBO_1 + 1.
                SE se = (m_ComboCount < 5) ? (SE)((int)SE.PZ_COMBO_1 - 1 + m_ComboCount) : SE.PZ_COMBO_5;
                AudioManager.PlayEffectAndCloseBefore(se);
                ComboParent.SetActive(true);
                ComboCntLabel.Value = m_ComboCount;
                ComboCntAnim.SetTrigger("ComboUp");
                if (m_ComboCount > m_MaxCombo)
                {
                    m_MaxCombo = m_ComboCount;
                }
            }
            else
            {
                ComboParent.SetActive(false);
                ComboCntLabel.Value = m_ComboCount;
            }
            m_ChangeComboText = false;
        }
    }
}
