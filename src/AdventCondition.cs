/*
 * Shows the advent quest's clear conditions in one label. Init turns each advent detail into an
 * AdventPiece, with the piece type parsed from its condition string and the target amount copied
 * over. UpdateCondtion then refreshes each piece's count from the match processor's tally of
 * destroyed piece types. Init must run before UpdateCondtion, because UpdateCondtion reads
 * AdventViewList.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 月間クエストのクリア条件表示. Each condition of the advent data names a piece type (its number)
/// and how many of it must be cleared.
/// </summary>
public class AdventCondition : MonoBehaviour
{
	public class AdventPiece
	{
		public PIECE_TYPE Type;
		public int Target;
		public int Count;

		public bool Complete
		{
			// Count can exceed Target, and Complete stays true when it does.
			get { return Count >= Target; }
		}
	}

	[SerializeField]
	private Text m_Label;

	public List<AdventPiece> AdventViewList { get; private set; }

	public void Init()
	{
		// MatchProcess finds the view by this name.
		gameObject.name = "AdventCondition";

		AdventViewList = new List<AdventPiece>();
		if (PuzzleDataManager.AdventData.detail != null)
		{
			foreach (ApiData.AdventDetail detail in PuzzleDataManager.AdventData.detail)
			{
				int type;
				AdventPiece piece = new AdventPiece();
				// A condition string that is not an integer becomes PIECE_TYPE.NONE instead of
				// throwing, so "5" gives piece type 5 but "abc" gives NONE.
				piece.Type = int.TryParse(detail.condition, out type) ? (PIECE_TYPE)type : PIECE_TYPE.NONE;
				piece.Target = detail.targetAmount;
				AdventViewList.Add(piece);
			}
		}

		UpdateCondtion();
	}

	/// <summary>消したピース数を条件に反映する (条件が無ければスコア条件)</summary>
	public void UpdateCondtion()
	{
		// An empty list, whether the details were null or empty, switches the label to the score
		// condition.
		if (AdventViewList.Count == 0)
		{
			ScoreCondition();
			return;
		}

		Dictionary<PIECE_TYPE, int> destroyed = PuzzleManager.instance.MatchProcessor.DestroyedPiecesType;
		string text = string.Empty;
		foreach (AdventPiece piece in AdventViewList)
		{
			// TryGetValue writes 0 into Count when that type has no destroyed pieces yet, so an
			// old count is never kept.
			destroyed.TryGetValue(piece.Type, out piece.Count);
			// The shown count is capped at the target: 7 destroyed against a target of 5 shows
			// "5/5", while Count keeps 7.
			text += string.Format("{0} {1}/{2}\n", piece.Type, System.Math.Min(piece.Count, piece.Target), piece.Target);
		}
		m_Label.text = text;
	}

	/// <summary>スコア条件 (目標スコアが変わった時)</summary>
	public void ScoreCondition()
	{
		m_Label.text = string.Format("{0}/{1}", PuzzleManager.instance.ScoreProcessor.Score, StaticMonoBehaviour<UserDataManager>.instance.Proxy.CalculateTargetScore);
	}
}
