/*
 * MonoBehaviour that keeps the running score as a long scaled by 1000 and shows the score and the
 * target on two NumberManager labels. Points come from a chain of formulas loaded on the first
 * AddScore or ShowDetail. The passive and player formulas later replace the whole score.
 * ShowDetail dumps every formula into a popup while the puzzle is halted.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreProcess : MonoBehaviour {

	/// <summary>
	/// Converts the internal total to displayed units: a total of 12345 shows as 12.
	/// </summary>
	const float LONG_TO_INT_OFFSET = 0.001f;

	public NumberManager ScoreLabel;
	public NumberManager TargetLabel;

	private long m_Score;
	private List<FormulaBase> m_ScoreFormulas;
	private FormulaPassive m_FormulaPassive;
	private FormulaCombo m_FormulaCombo;
	private FormulaPlayer m_FormulaPlayer;
	private int m_FormulaCount;

	public int Score { get { return (int)(m_Score * LONG_TO_INT_OFFSET); } }
	public long Total { get { return m_Score; } }

	void Awake () {
		m_Score = 0;
	
		WriteScore ();
		WriteTargetScore ();
	}

	void LoadFormulas()
	{
		FormulaFactory factory = new FormulaFactory ();
		m_ScoreFormulas = factory.CreateFormulas ();
		m_FormulaCount = m_ScoreFormulas.Count;
		factory = null;

		m_FormulaPassive = new FormulaPassive ();
		m_FormulaCombo = new FormulaCombo();
		m_FormulaPlayer = new FormulaPlayer ();
	}

	public void AddScore(PIECE_TYPE type, PIECE_CATEGORY cat)
	{	
		if (m_ScoreFormulas == null)
		{
			LoadFormulas();
		}

		double point = 0;

		for (int i = 0; i < m_FormulaCount; i++)
		{
			// Each formula is set up with the sum of the earlier ones, so later formulas can build
			// on it; results of 100 then 50 add 150.
			m_ScoreFormulas[i].Setup(type, cat, point);
			
			point += m_ScoreFormulas[i].Calculate();
		}

		// The fractional part of the summed double is dropped.
		AddScore((long)point);
	}

	public void ScoreUpByPassiveSkill()
	{
		// Before any AddScore the formulas are not loaded, so the passive bonus and the final
		// score leave the score unchanged.
		if (m_ScoreFormulas == null)
		{
			return;
		}

		// The formula receives the full scaled total, and its result replaces the score rather
		// than adding to it.
		m_FormulaPassive.Setup(PIECE_TYPE.NONE, PIECE_CATEGORY.NORMAL, m_Score);
		
		OverrideScore((long)m_FormulaPassive.Calculate());
	}

	public void FinalScore()
	{
		if (m_ScoreFormulas == null)
		{
			return;
		}

		m_FormulaPlayer.Setup(PIECE_TYPE.NONE, PIECE_CATEGORY.NORMAL, m_Score);

		OverrideScore((long)m_FormulaPlayer.Calculate());
	}

	public void SetHighScore()
	{
		// high_score is in displayed units; multiplying by 1000 restores the internal scale, so 12
		// becomes 12000.
		m_Score = (int)(StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.high_score * 1000f);

		WriteScore();
	}

	void AddScore(long point)
	{
		m_Score += point;
	
		WriteScore ();
	}

	void OverrideScore(long point)
	{
		m_Score = point;

		WriteScore ();
	}

	private void WriteScore()
	{
		ScoreLabel.Value = Score;
	}

	private void WriteTargetScore()
	{
		int score = StaticMonoBehaviour<UserDataManager> .instance.Proxy.CalculateTargetScore;
		TargetLabel.Value = score;
	}

	public void ShowDetail()
	{
		if (m_ScoreFormulas == null)
		{
			LoadFormulas();
		}
		
		string detail = string.Empty;
		for (int i = 0; i < m_FormulaCount; i++)
		{
			detail += m_ScoreFormulas[i].Dump();
			detail += "---------------------------------------------\n";
		}
		detail += m_FormulaPassive.Dump();
		detail += "---------------------------------------------\n";
		detail += m_FormulaCombo.Dump();
		detail += "---------------------------------------------\n";
		detail += m_FormulaPlayer.Dump();
		detail += "---------------------------------------------\n";
		
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["title"] = "スコアー計算説明";
		param["detail"] = detail;
		
		PuzzleManager.instance.GlobalHalt(true);
		UIManager.ShowPopup("PopupDetailInfo", param, (data)=>{
			PuzzleManager.instance.GlobalResume(true);
		});  
		
	}

	public void TargetScoreDownBySkill(float downPercent)
	{
		foreach(ApiData.EnemyData enemy in StaticMonoBehaviour<UserDataManager>.instance.Proxy.Enemies)
		{
			// Each enemy loses a share of its current hp, truncated: hp 1000 at 0.25 drops to 750.
			// The target label is then refreshed from the proxy.
			enemy.hp -= (int)(enemy.hp * downPercent);
		}

		WriteTargetScore ();

		if(PuzzleDataManager.AdventData != null)
		{
			// Success conditions are rebuilt and the score condition view refreshed only when the
			// advent data's type is 2.
			if(PuzzleDataManager.AdventData.type == 2)
			{
				PuzzleManager.instance.AdventProcessor.SetupSucceedCondition();
				PuzzleManager.instance.MatchProcessor.UpdateCondtion();
				PuzzleManager.instance.MatchProcessor.ConditionView.ScoreCondition();
			}
		}

	}

	public void HideScoreUI()
	{
		// Hides the label's parent object, which also hides everything else under that parent.
		this.ScoreLabel.transform.parent.gameObject.SetActive(false);
	}
}
