/*
 * Animates a line clear across the puzzle grid with two particle objects. Draw spawns both at a
 * cell and starts a coroutine that pushes them apart toward the grid edges, horizontally or
 * vertically, over m_DrawTime seconds. The coroutine then destroys them after a further
 * m_StillTime.
 */
using UnityEngine;
using System.Collections;

public class LineDrawer : MonoBehaviour {
	public enum LINE_TYPE {
		HLINE,
		VLINE
	}

	struct LineDetail {
		public LINE_TYPE type;
		public int row;
		public int column;
	}

	private const int START_INDEX = 0;
	private const int END_INDEX = 1;
	private const float ADJUST_OFFSET = (1.0f / 2.0f);

	[SerializeField] private Transform SpawnPlace;
	[SerializeField] private GameObject HLineParticleObject;
	[SerializeField] private GameObject VLineParticleObject;

	[SerializeField] private float m_DrawTime;
	[SerializeField] private float m_StillTime;

	[SerializeField] private Vector2 m_SpawnPointOffset;


	public void Draw( LINE_TYPE type, int column, int row ) {
		var spawnPos = new Vector3( column, row, -5 ) ;

		var prefab = ( type == LINE_TYPE.HLINE ) ? HLineParticleObject : VLineParticleObject;
		var startParticle = GameObject.Instantiate( prefab );
		// Kept inactive while it is reparented and placed, then reactivated, so the effect starts
		// from the cell and not from the prefab's own position.
		startParticle.SetActive( false );
		startParticle.transform.SetParent( SpawnPlace );
		startParticle.transform.localPosition = spawnPos;
		startParticle.SetActive( true );
		
		var endParticle = GameObject.Instantiate( prefab );
		endParticle.SetActive( false );
		endParticle.transform.SetParent( SpawnPlace );
		endParticle.transform.localPosition = spawnPos;
		endParticle.SetActive( true );

		var detail = new LineDetail();
		detail.type = type;
		detail.row = row;
		detail.column = column;

		var cor = StartCoroutine( this.DrawParticle( startParticle, endParticle, detail ) );
	}

	private IEnumerator DrawParticle( GameObject  startParticle, GameObject endParticle, LineDetail detail ) {
		var end = 0f;

		AddSpawnOffset( startParticle, endParticle, detail.type );

		var start = 0f;
		// Distances are measured from the cell, not from the offset positions, so the spawn offset
		// adds to the total travel. For HLINE at column 3 with MaxColumn 8, start is 5 (to x = -2)
		// and end is 6 (to x = 9).
		CalcDest( detail, out start, out end );

		// The per-frame step is fixed here from the first frame's deltaTime. With the example
		// above, m_DrawTime 0.5 and 1/60 s frames, start moves about 0.167 and end 0.2 per frame.
		var startPointVelocity = ( start / m_DrawTime ) * Time.deltaTime;
		var endPointVelocity = ( end / m_DrawTime ) * Time.deltaTime;
		float duration = 0;
		while(true){
			// END条件を満たすまで以下を繰り返す

			var startPos = startParticle.transform.localPosition;
			var endPos = endParticle.transform.localPosition;
			switch( detail.type ) {
			case LINE_TYPE.HLINE :
				startPos.x -= startPointVelocity;
				endPos.x += endPointVelocity;
				break;
			case LINE_TYPE.VLINE :
				startPos.y += startPointVelocity;
				endPos.y -= endPointVelocity;
				break;
			}
			startParticle.transform.localPosition = startPos;
			endParticle.transform.localPosition = endPos;

			yield return null;

			// Time is added after the yield, so the loop ends on the first frame where the summed
			// deltaTime reaches m_DrawTime; the move for that frame has already happened.
			duration += Time.deltaTime;
			if(duration >= m_DrawTime){
				break;
			}
		}

		// The delayed destroy keeps the trails on screen for m_StillTime seconds after movement
		// stops.
		Destroy( startParticle, m_StillTime );
		Destroy( endParticle, m_StillTime );
	}

	private void AddSpawnOffset( GameObject startParticle, GameObject endParticle ,LINE_TYPE type) {
		var startPos = startParticle.transform.localPosition;
		var endPos = endParticle.transform.localPosition;
		switch( type ) {
		case LINE_TYPE.HLINE :
			startPos.x -= m_SpawnPointOffset.x;
			endPos.x += m_SpawnPointOffset.x;
			break;
		case LINE_TYPE.VLINE :
			startPos.y += m_SpawnPointOffset.y;
			endPos.y -= m_SpawnPointOffset.y;
			break;
		}
		startParticle.transform.localPosition = startPos;
		endParticle.transform.localPosition = endPos;
	}

	/// <summary>
	/// For HLINE the targets are x = -2 and x = MaxColumn + 1 on the same row. For VLINE they are y
	/// = MaxRow + 2 and y = -2 in the same column.
	/// </summary>
	private void CalcDest( LineDetail detail, out float start, out float end) {
		start = end = 0f;
		var opos = new Vector3( detail.column, detail.row, 0 );
		var dest0 = Vector3.zero;
		var dest1 = Vector3.zero;
		switch( detail.type ) {
		case LINE_TYPE.HLINE :
			dest0 = new Vector3( -2, detail.row, 0 );
			dest1 = new Vector3( PuzzleDataManager.MaxColumn + 1, detail.row, 0 );
			start = Vector3.Distance( opos, dest0 );
			end = Vector3.Distance( opos, dest1 );
			break;
		case LINE_TYPE.VLINE :
			dest0 = new Vector3( detail.column, PuzzleDataManager.MaxRow + 2, 0 );
			dest1 = new Vector3( detail.column , -2, 0 );
			start = Vector3.Distance( opos, dest0 );
			end = Vector3.Distance( opos, dest1 );
			break;
		}
	}
}
