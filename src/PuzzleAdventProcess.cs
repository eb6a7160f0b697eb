/*
 * Decides whether the current puzzle run is an advent challenge and whether its clear condition
 * has been met. The constructor checks PuzzleDataManager.AdventData once. If it is set,
 * SetupSucceedCondition reads the mode and, for score mode, the target score. Every read of
 * IsSucceed reruns ValidateSucceed, which either compares the live score with the target or checks
 * that every condition piece reports Complete.
 */
using System.Collections.Generic;

public class PuzzleAdventProcess
{
	/// <summary>puzzle_finish で送る依頼ステータス</summary>
	public enum Status
	{
		CLEAR = 1
	}

	private bool m_IsAdventMode = false;
	/// <summary>アドベント成功のフラグ</summary>
	private bool m_IsAdventSucceed    = false;
	/// <summary>アドベントの条件を格納</summary>
	private ADVENT_MODE m_Mode;
	/// <summary>スコアーのクリア条件)</summary>
	private int m_TargetAmount        = 0;

	public bool IsAdventMode {
		get { return m_IsAdventMode; }
	}
	
	public bool IsSucceed {
		get {
			// The check runs on every read, so the result can change between reads as the score or
			// the pieces change.
			ValidateSucceed();
			return m_IsAdventSucceed;
		}
	}
	
	public bool IsScoreMode {
		get { return m_Mode == ADVENT_MODE.SCORE; }
	}
	
	public PuzzleAdventProcess ()
	{
		m_IsAdventMode = (PuzzleDataManager.AdventData != null);
		if (!m_IsAdventMode) {
			return;
		}

		// ミッションなどの条件を取得
		SetupSucceedCondition();
	}
	
	
	/// <summary>
	/// 成功条件をセットします.
	/// </summary>
	public void SetupSucceedCondition ()
	{
		ApiData.Advent data = PuzzleDataManager.AdventData;
		
		m_Mode = (ADVENT_MODE)data.type;
			
		if (m_Mode == ADVENT_MODE.SCORE)
		{
			m_TargetAmount = StaticMonoBehaviour<UserDataManager>.instance.Proxy.CalculateTargetScore ;
		}
	}
	
	
	
	
	private AdventCondition			  m_ConditionView = null ;
	private List<AdventCondition.AdventPiece> m_ConditionList = null ;
	
	/// <summary>
	/// ミッションのクリア判定関数
	/// </summary>
	private void ValidateSucceed()
	{
		if (!m_IsAdventMode) {
			return;
		}
		
		switch (m_Mode)
		{
		// スコアー数 判定
		case ADVENT_MODE.SCORE :
			// Points still missing to reach the target. A target of 5000 with a score of 5200
			// gives -200, which counts as cleared.
			int  value = (m_TargetAmount - PuzzleManager.instance.ScoreProcessor.Score) ;
			if ( value <= 0 )
			{
				// コンボのカウントを足さないと判定とズレるので、ループの最後に1度だけ、しかも　クリア判定前に足す■
				PuzzleManager.instance.MatchProcessor.UpdateCondtion() ;
			}
			m_IsAdventSucceed = (value <= 0) ;
			break ;
		// 条件ピース数
		case ADVENT_MODE.PIECE :
			// The view and its list are fetched lazily and cached. While either is still null the
			// method returns early, and the previous result stays in m_IsAdventSucceed.
			if ( m_ConditionView == null )
			{
				m_ConditionView = PuzzleManager.instance.MatchProcessor.ConditionView ;
				if ( m_ConditionView == null )
				{
					return ;
				}
			}
			
			if ( m_ConditionList == null )
			{
				m_ConditionList = m_ConditionView.AdventViewList ;
				if ( m_ConditionList == null )
				{
					return ;
				}
			}
			
			bool isComplete = true ;
			foreach( AdventCondition.AdventPiece  elm in m_ConditionList )
			{
				if (! elm.Complete)
				{
					isComplete = false ;
					break ;
				}
			}
			m_IsAdventSucceed = isComplete ;

			break;
		}
	}
}
