/*
 * Holds one board piece's type, category, status and grid cell, and moves it toward target
 * positions every frame. PieceDrop rewrites the spawner's PieceList first and sets BaseIndex, and
 * Update then either drops the piece toward BaseIndex or, once it rests, eases it toward ColumnPos
 * and RowPos. For all three floats, -1 means "no target". Destruction runs as a coroutine that
 * scores, plays effects and finally hands the object back to the spawner, clearing its PieceList
 * cell and marking it DESTROYED so Update ignores it. Landing, swap end and the NEXT_AREA wait all
 * resubmit the piece to MatchProcessor.PieceMatchProcess.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class Piece : MonoBehaviour {
	/// <summary>
	/// Sorting order restored after a normal piece's swap and before the piece is recycled.
	/// </summary>
	public const int DEFAULT_DRAW_ORDER = 2;

	// Main properteis
	public bool IsBombAffection { get; set; }
	public bool IsColorSwapped { get; set; }
	public int RemoveDelayCount { get; set; }
	public int Life { get; set; }
	/// <summary>
	/// Column (x) and row (y) of the cell holding this piece's GameObject in m_Spawner.PieceList.
	/// PieceDrop and RecycleAndRemove keep the two in step.
	/// </summary>
	public Vector2 PositionMap;
	/// <summary>
	/// -1 means no pending move. Otherwise Update eases localPosition.x toward this value until
	/// ColumnMove snaps it and resets the value to -1.
	/// </summary>
	public float ColumnPos { get; set; }			// 가로 이동 
	public float RowPos { get; set; }				// 세로(중력) 이동 
	/// <summary>
	/// Any value other than -1 makes Update call DropToBase every frame until the piece lands.
	/// </summary>
	public float BaseIndex { get; set; }			// 이동할 세로(낙하) 위치 
	/// <summary>
	/// Multiplies DELAY_TIME in RemoveDelay, so a higher order waits longer before its destroy
	/// animation starts.
	/// </summary>
	public int RemoveOrder { get; set; }
	/// <summary>
	/// Its int value indexes m_OrderScale, so it must stay within 0..2.
	/// </summary>
	public PIECE_ORDER PieceOrder;

	public PIECE_STATUS Status { get; private set; }

	public PIECE_TYPE PieceType;
	public PIECE_TYPE RemoveColor;
	public SPECIAL_BOMB Special;
	public PIECE_CATEGORY Category;
	public ApiData.PuzzleChest Chest;
	public float ChestGaugeRate{ get; set; }
	private PieceRenderer m_Renderer;
	private GameObject m_HintObject;

	// Component
	private Transform m_Transform;
	private PieceProcess m_Processor;
	private PieceSpawner m_Spawner;

	// Variables
	private Vector3 NORMAL_SCALE;
	private Vector3 SELECT_SCALE;
	private bool m_IsVisible = false;
	private int m_IndexInVertical;
	private int m_IndexInHorizonal;
	private int m_MoveDirInHorizonal;
	/// <summary>
	/// Countdown in seconds, run only while the piece is not falling. BaseIndexBomb resets it to
	/// FADE_TIME each time a NEXT_AREA piece is resubmitted to matching.
	/// </summary>
	private float m_WaitTime = 0.0f;
	/// <summary>
	/// Non-null while the destroy coroutine is pending, so repeated DestroyPiece calls start it
	/// only once. RecycleAndRemove clears it.
	/// </summary>
	private Coroutine m_destroyRoutine = null;
	private Vector3 m_ChangingScale;
	/// <summary>
	/// Seconds since the current column or row move began. It drives the grow-then-shrink scale and
	/// is reset when the move completes.
	/// </summary>
	private float m_ElapsedTime;
	public float WaitTime {
		get { return m_WaitTime; }
	}

	/// <summary>
	/// Peak scale for each PieceOrder during a move: 1 (no change), 1.15 or 0.85.
	/// </summary>
	private float[] m_OrderScale = new float[] { 1f, 1.15f, 0.85f };
	private Vector3 m_DestroyScale = new Vector3(0.8f, 0.8f, 0.8f);
	private Vector3 m_DestroyAddingScale = new Vector3(0.05f, 0.05f, 0.05f);
	/// <summary>
	/// Bounds used by ClampScale. Only the x component is compared.
	/// </summary>
	private static Vector3 minScale = new Vector3(0.76f, 0.76f, 0.76f);
	private static Vector3 maxScale = new Vector3(1.15f, 1.15f, 1.15f);
	/// <summary>
	/// A RemoveOrder of 0 gives no wait, and 3 waits three times DELAY_TIME.
	/// </summary>
	private float RemoveDelay { get { return PuzzleManager.DELAY_TIME * (1 * RemoveOrder); } }
	/// <summary>
	/// Grid units per second, so one cell of MOVE_DIST is covered in MOVE_TIME.
	/// </summary>
	private float MoveSpeed { get { return PuzzleManager.MOVE_DIST / PuzzleManager.MOVE_TIME; } }			// 이동속도(매초)
    /// <summary>
    /// Vertical speed accumulated during a free fall. It is zeroed on landing so the next fall
    /// starts from rest.
    /// </summary>
    private Vector2 fallVelocity = Vector2.zero;

    /// <summary>
    /// True only for NORMAL category pieces whose type has an int value from 0 to 5.
    /// </summary>
    public bool IsNormalPiece {
        get {
			if(Category != PIECE_CATEGORY.NORMAL) {
				return false;
			}

			if((int)PieceType < 0 || (int)PieceType > 5) {
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Categories with int values 1 to 3 count as bombs, as does any piece whose type is COLOR.
	/// </summary>
	public bool IsBomb {
		get {
			return((int)(this.Category) > 0 && (int)(this.Category) <= 3) ||
				(this.PieceType == PIECE_TYPE.COLOR);
		}
	}

	public bool IsTouchable { get { return Status == PIECE_STATUS.IDLE && !IsBarricade; } }
	public bool IsBarricade { get { return PieceType == PIECE_TYPE.BARRICADE; } }
	/// <summary>
	/// Uses the same test as IsTreasure.
	/// </summary>
	public bool IsBreakable { get { return PieceType == PIECE_TYPE.TREASURE; } }
	public bool IsTreasure { get { return PieceType == PIECE_TYPE.TREASURE; } }
	public Sprite PieceImage {
		get {
			if(m_Renderer.PieceSprite != null) {
				return m_Renderer.PieceSprite;
			}
			else return null;
		}
		set {
			m_Renderer.PieceSprite = value;
		}
	}

	/**
	* 초기화 
	*/
	private void Awake() {
		Init();
	}

	/// <summary>
	/// Requires PuzzleManager.instance with its Spawner and Processor, a PieceRenderer in the
	/// children and a child named "PieceHint". If that child is missing, Find returns null and
	/// reading gameObject throws.
	/// </summary>
	public void Init() {
		ResetStatus();

		// Component 커싱
		m_Transform = this.transform;
		m_Spawner = PuzzleManager.instance.Spawner;
		m_Processor = PuzzleManager.instance.Processor;
		m_Renderer = GetComponentInChildren<PieceRenderer>();
		m_HintObject = m_Transform.Find("PieceHint").gameObject;

		// Grey (0.5) is the idle tint. OnSelect raises it to 0.65, and OnDeselect and UpdateImage
		// restore it.
		m_Renderer.ChangeColor(Color.grey);
		SELECT_SCALE = new Vector3(1.15f, 1.15f, 1f);
		NORMAL_SCALE = Vector3.one;

		OnInit();
	}

	/// <summary>
	/// Setting ColumnPos, BaseIndex and RowPos to -1 leaves Update with no movement to perform, so
	/// the piece stays where it is until a target is set.
	/// </summary>
	public void ResetStatus() {
		ColumnPos = BaseIndex = RowPos = -1;
		Status = PIECE_STATUS.IDLE;
		PieceType = PIECE_TYPE.NONE;
		RemoveColor = PIECE_TYPE.NONE;
		Special = SPECIAL_BOMB.NONE;
		Category = PIECE_CATEGORY.NORMAL;
		IsBombAffection = false;
		IsColorSwapped = false;
		RemoveDelayCount = 0;
		Life = 0;
		RemoveOrder = 0;
	}

	/// <summary>
	/// 피스를 선택 상태로 변경한다 
	/// </summary>
	public virtual void OnSelect() {
		// Enlarges only x and y to 1.15, keeping z at 1.
		this.transform.localScale = SELECT_SCALE;
		Color color = Color.white;
		color.r = color.g = color.b = 0.65f;
		m_Renderer.ChangeColor(color);
	}
	public virtual void OnDeselect() {
		this.transform.localScale = NORMAL_SCALE;
		m_Renderer.ChangeColor(Color.grey);
	}
	public virtual void OnHint() {
		Blink(true);
	}
	public void StopHint() {
		Blink(false);
	}

	/// <summary>
	/// 피스 낙하 
	/// </summary>
	public void PieceDrop() {
		OnDrop();

		// Looks for the lowest reachable row in this column. For a piece at row 5 with row 4
		// empty, this yields 4 or lower.
		m_IndexInVertical = GetIndexInVertical(PositionMap);
		m_IndexInHorizonal = (int)PositionMap.x;

		// 낙하 
		if(m_IndexInVertical != -1 && m_IndexInVertical != PositionMap.y) {
			// The grid cell moves at once, before the visible fall, so later lookups already see
			// the new occupancy.
			Status = PIECE_STATUS.DROPING;
			m_Spawner.PieceList[(int)PositionMap.x, (int)PositionMap.y] = null;
			m_Spawner.PieceList[(int)PositionMap.x, m_IndexInVertical] = this.gameObject;
			PositionMap = new Vector2((int)PositionMap.x, m_IndexInVertical);
			BaseIndex = (int)PositionMap.y;
		}

		// 대각선 낙하 
		else if(m_IndexInVertical == PositionMap.y) {
			m_IndexInHorizonal = GetIndexInHorizonal(PositionMap - Vector2.up);
			m_IndexInVertical = GetIndexInVertical(new Vector2(m_IndexInHorizonal, PositionMap.y));
			m_MoveDirInHorizonal = m_IndexInHorizonal - (int)PositionMap.x;
			Status = PIECE_STATUS.DROPING;
			m_Spawner.PieceList[(int)PositionMap.x, (int)PositionMap.y] = null;
			m_Spawner.PieceList[m_IndexInHorizonal, m_IndexInVertical] = this.gameObject;
			PositionMap = new Vector2(m_IndexInHorizonal, m_IndexInVertical);
			BaseIndex = (int)PositionMap.y;
		}
	}

	/// <summary>
	/// 피스 셔플 
	/// </summary>
	public void Shuffle() {
		PieceType = (PIECE_TYPE)PuzzleManager.instance.Spawner.RandomPiece;
		OnShuffle();
	}

	/// <summary>
	/// Builds the sprite name from the type's int value and a chest kind that is 0 except for
	/// treasures. Treasures need Chest set. Tint and scale are also reset to idle.
	/// </summary>
	public void UpdateImage() {
		int type = (int)PieceType;
		int chestKind = 0;
		if((int)PieceType == (int)PIECE_TYPE.TREASURE) {
			chestKind = Chest.type;
			m_Renderer.SetChestGaugeCover(Chest.type);
			m_Renderer.SwitchChestGauge(true);
		}
		PieceImage = PieceSpawner.GetSpriteByName(PieceSpawner.GetSpriteName(type, chestKind));
		m_Renderer.ChangeColor(Color.grey);
		m_Transform.localScale = NORMAL_SCALE;
		m_Renderer.AnimateGimic(PieceType, Category);
	}
	/// <summary>
	/// Status stays MOVING until OnEndMoveAnimation sets it back to IDLE.
	/// </summary>
	public void AnimateMove(Piece targetPiece) {
		Status = PIECE_STATUS.MOVING;
		MoveAnimation(targetPiece);
	}
	public void StopAnimateMove() {
		m_Renderer.StopMoveAnimation();
	}

	/// <summary>
	/// The status becomes UNMATCHABLE at once, while the visual removal waits RemoveDelay inside
	/// the coroutine.
	/// </summary>
	public void DestroyPiece() {
		if(PieceUtils.ShuffleCtrl != null) {
			PieceUtils.ShuffleCtrl.ResetAutoShuffleCheckTime();
		}
		Status = PIECE_STATUS.UNMATCHABLE;
		if(m_destroyRoutine == null)  {
			m_destroyRoutine = StartCoroutine(SelfDestroyAnimation());
		}
	}
	public void SkillAffection(System.Action cb) {
		m_Renderer.SkillFx(cb);
	}
	/// <summary>
	/// After the skill effect's callback, removal goes through MatchProcessor.DestroyProcess with
	/// position (-1, -1).
	/// </summary>
	public void DestroyPieceBySkill() {
		SkillAffection(() => {
			PuzzleManager.instance.MatchProcessor.DestroyProcess(new Vector2(-1, -1), this, null, null, false);
		});
	}
	public void ChangeDrawOrder(int order) {
		m_Renderer.sortingOrder = order;
	}

	public void PieceIdleEnhance() {
		if(IsBomb) {
			return;
		}

		m_Renderer.SetupPieceEnhanceVisual(PieceType);
	}
    public void ChestLifeDown()
    {
        m_Renderer.ChestLifeDown(ChestGaugeRate);
    }
	/// <summary>
	/// Bombs are tested first, so the TREASURE and BARRICADE exclusion applies only to non-bombs.
	/// </summary>
	public bool IsAutoDestoryWhenGameEnd() {
		if(IsBomb) {
			return true;
		}
		if(PieceType == PIECE_TYPE.TREASURE || PieceType == PIECE_TYPE.BARRICADE) {
			return false;
		}
		if(
			Category == PIECE_CATEGORY.NEXT_AREA || 
			Category == PIECE_CATEGORY.SPECIAL_AREA ||
			Category == PIECE_CATEGORY.COIN ||
			Category == PIECE_CATEGORY.EXP ||
			Category == PIECE_CATEGORY.SCORE ) {
			return true;
		}
		return false;
	}
	void Update() {
		// Piece Destroy를 판단하면 아무 이벤트도 실행하지 않는다
		// (파괴하려고 호출한 애니메이션보다 이 이벤트가 우선하면 AnimationFinished가 연쇄적으로 호출될 수 있다)
		if(Status == PIECE_STATUS.DESTROYED) {
			return;
		}

		// 피스 베이스 인덱스가 있으면 최하단으로 하강 
		if(BaseIndex != -1) {
			DropToBase();
		}
		else {
			BaseIndexProcess();
		}

		// 피스 가로&세로 이동
		// 베이스 인덱스의 Y(세로) 이벤트가 종료되기 전에, 가로/세로 이동이 되면 피스가 밀려날 수 있기에, 이벤트 순서 또한 유의해야 함 
		if(IsColumnMove()) {
			ColumnMove(ColumnPos);
		}
		if(IsRowMove()) {
			RowMove(RowPos);
		}

		// Pieces at or above MaxRow - 0.5 are hidden. With MaxRow 8, a piece shows only below y
		// 7.5. The renderer is toggled only when visibility changes.
		bool visible = m_Transform.localPosition.y < PuzzleDataManager.MaxRow - 0.5f;
		if(m_IsVisible != visible) {
			m_Renderer.ToogleRenderer(visible);
			m_IsVisible = visible;
		}
	}

	private void BaseIndexProcess() {
		// Runs only on frames when the piece is not falling.
		BaseIndexBomb();
	}

	/// <summary>
	/// 베이스 인덱스 위치에 도달한 밤과 드랍 밤 찾아내기 
	/// </summary>
	private void BaseIndexBomb() {
		// 특수 드랍 밤 발견 
		if(IsBaseAndAreaBomb()) {
			// m_WaitTime starts at 0 and drops each frame. Once it is negative, a NEXT_AREA piece
			// is sent to matching and the wait restarts at FADE_TIME, repeating while it rests.
			m_WaitTime = PuzzleManager.FADE_TIME;
			PuzzleManager.instance.MatchProcessor.PieceMatchProcess(this);
		}
		else {
			m_WaitTime -= Time.deltaTime;
		}
	}

	private bool IsBaseAndAreaBomb() {
		return 
			m_WaitTime < 0f && 
			Category == PIECE_CATEGORY.NEXT_AREA;
	}

	/// <summary>
	/// 피스 컬럼 이동 판단 
	/// </summary>
	private bool IsColumnMove() {
		// An exact float comparison. ColumnMove snaps the position exactly to the target when
		// done, which makes this false.
		return ColumnPos != -1 && ColumnPos != m_Transform.localPosition.x;
	}

	/// <summary>
	/// 피스 로우 이동 판단 
	/// </summary>
	private bool IsRowMove() {
		return RowPos != -1 && RowPos != m_Transform.localPosition.y;
	}

	/// <summary>
	/// True only while the piece is above BaseIndex by more than CHECK_OFFSET. Otherwise DropToBase
	/// lands it.
	/// </summary>
	private bool IsDropable() {
		if(BaseIndex >= m_Transform.localPosition.y) {
			return false;
		}
		return IsOverRange(BaseIndex, m_Transform.localPosition.y);
	}

	// 값 비교 
	private bool IsOverRange(float val1, float val2) {
		return Mathf.Abs(val1 - val2) > PuzzleManager.CHECK_OFFSET;
	}

	/// <summary>
	/// 피스 하강 
	/// </summary>
	private void DropToBase() {
		// Setting RowPos to -1 cancels any pending row move, so only the fall controls y.
		Status = PIECE_STATUS.DROPING;
		RowPos = -1;

        // 아직 낙하 중 (최하단에 도달하지 않음)
        if (IsDropable()) {
            // 자유낙하 상태
            fallVelocity.y += Physics2D.gravity.y * Time.smoothDeltaTime * PuzzleManager.DROP_SPEED;

            // Each frame adds gravity.y times dt times DROP_SPEED to the velocity, then moves by
            // velocity times dt, plus 6 units per second sideways in the drift direction.
            Vector3 ret = Vector3.zero;
            ret.x += (m_MoveDirInHorizonal) * Time.smoothDeltaTime * 6;
            ret.y += fallVelocity.y * Time.smoothDeltaTime;
            
            m_Transform.localPosition += ret;
        }
        else {
            // Snaps to the exact cell to remove overshoot from the last integration step, then
            // lands: plays a sound, sets IDLE and resubmits the piece to matching.
            fallVelocity = Vector2.zero;
            m_Transform.localPosition = new Vector3(PositionMap.x, BaseIndex, m_Transform.localPosition.z);

            // 낙하 소리 재생 
            AudioManager.PlayEffectAndCloseBefore(SE.REACH, 1f);

            BaseIndex = -1;
            Status = PIECE_STATUS.IDLE;
            m_Renderer.SetupAnimation(5);
            PuzzleManager.instance.MatchProcessor.PieceMatchProcess(this);
        }

        // Clamps the sideways drift so a diagonal fall stops exactly on the target column.
        if (m_MoveDirInHorizonal > 0) {
            if (m_Transform.localPosition.x > m_IndexInHorizonal) {
                m_Transform.localPosition = new Vector3(m_IndexInHorizonal, m_Transform.localPosition.y, m_Transform.localPosition.z);
            }
        }
        else if (m_MoveDirInHorizonal < 0) {
            if (m_Transform.localPosition.x < m_IndexInHorizonal) {
                m_Transform.localPosition = new Vector3(m_IndexInHorizonal, m_Transform.localPosition.y, m_Transform.localPosition.z);
            }

        }

    }

	/// <summary>
	/// Scale change per second that reaches the peak at half of MOVE_TIME. With MOVE_TIME 0.2 and
	/// peak 1.15, the offset 0.15 gives 1.5 per second, which reaches 1.15 after 0.1 s.
	/// </summary>
	private Vector3 AddingScale {
		get {
			var offset = m_OrderScale[(int)PieceOrder] - 1f;
			var dt = offset / (PuzzleManager.MOVE_TIME * 0.5f);
			return new Vector3(dt, dt, dt) ; 
		}
	}

	/// <summary>
	/// 피스 가로 이동 
	/// </summary>
	/// <param name="x"> 가로 네모칸 위치 (int) </param>
	private void ColumnMove(float x) {
		// Each frame's step is kept below CHECK_OFFSET, so it cannot skip over the stop band of
		// plus or minus CHECK_OFFSET around the target.
		Status = PIECE_STATUS.MOVING;
		m_ChangingScale = m_Transform.localScale;
		

		// 이동중 
		if(IsOverRange(x, m_Transform.localPosition.x)) {
			var delta = Vector3.zero;
			delta.x = ClampMoveDis(Time.smoothDeltaTime * MoveSpeed);

			m_ElapsedTime += Time.smoothDeltaTime;

			var movePointRatio = m_ElapsedTime / PuzzleManager.MOVE_TIME;
			var chnageScale = AddingScale;
			// Grows during the first half of MOVE_TIME and shrinks during the second half.
			chnageScale *= movePointRatio > 0.5f ? -1 : 1;
			m_ChangingScale += chnageScale * Time.smoothDeltaTime;
			
			// 위치 조정 
			if(m_Transform.localPosition.x > x) {
				m_Transform.localPosition -= delta;
			}
			else if(m_Transform.localPosition.x < x) {
				m_Transform.localPosition += delta;
			}

			// Clamped to between 0.76 and 1.15 so frame-time jitter cannot push the scale out of
			// range.
			m_ChangingScale = ClampScale(m_ChangingScale);
			m_Transform.localScale = m_ChangingScale;
			
		}
		// 이동 완료 
		else {
			// Snaps to the target and clears the move state so the next move starts from scale 1
			// and zero elapsed time.
			m_Transform.localPosition = new Vector3(x, m_Transform.localPosition.y, m_Transform.localPosition.z);
			ColumnPos = -1;
			Status = PIECE_STATUS.IDLE;

			m_Transform.localScale = NORMAL_SCALE;
			m_ElapsedTime = 0f;
		}
	}

	/// <summary>
	/// 피스 세로 이동 
	/// </summary>
	/// <param name="y"> 세로 네모칸 위치 (int) </param>
	private void RowMove(float y) {
		// Same scheme as ColumnMove, applied to y.
		Status = PIECE_STATUS.MOVING;
		m_ChangingScale = m_Transform.localScale;

		// 이동중 
		if(IsOverRange(y, m_Transform.localPosition.y)) {
			var delta = Vector3.zero;
			delta.y = ClampMoveDis(Time.smoothDeltaTime * MoveSpeed);

			m_ElapsedTime += Time.smoothDeltaTime;

			var movePointRatio = m_ElapsedTime / PuzzleManager.MOVE_TIME;
			var chnageScale = AddingScale;
			chnageScale *= movePointRatio > 0.5f ? -1 : 1;
			m_ChangingScale += chnageScale * Time.smoothDeltaTime;

			// 위치 조정 
			if(m_Transform.localPosition.y > y) {
				m_Transform.localPosition -= delta;
			}
			else if(m_Transform.localPosition.y < y) {
				m_Transform.localPosition += delta;
			}

			m_ChangingScale = ClampScale(m_ChangingScale);
			m_Transform.localScale = m_ChangingScale;
		}
		// 이동 완료 
		else {
			m_Transform.localPosition = new Vector3(m_Transform.localPosition.x, y, m_Transform.localPosition.z);
			RowPos = -1;
			Status = PIECE_STATUS.IDLE;

			m_Transform.localScale = NORMAL_SCALE;
			m_ElapsedTime = 0f;
		}
	}

	/// <summary>
	/// 세로 라인 중 빈 공간이 없는 제일 마지막 위치 
	/// </summary>
	/// <returns>남은 빈 공간의 index</returns>
	private int GetIndexInVertical(Vector2 position) {
		// Scans downward from the row below. Empty or DESTROYED cells lower the result, other
		// pieces are passed over, and a barricade stops the scan. From row 5, with row 4 empty,
		// row 3 occupied and row 2 empty, the result is 2.
		int x = (int)position.x;
		int y = (int)position.y;
		
		for(int i = y - 1; i >= 0; i--) {
			GameObject piece = PieceUtils.GetObjectFromList(x, i);
			if(piece == null) {
				y = i;
			}
			else {
				Piece p = piece.GetComponent<Piece>();
				// 바리게이트 피스를 만나면 break 
				if(p.IsBarricade) {
					break;
				}
				else if(p.Status == PIECE_STATUS.DESTROYED) {
					y = i;
				}
			}
		}
		return y;
	}

	/// <summary>
	/// 낙하시 옆에 뭔가 있을 때, 0 -1 1 순서로 한번씩 낙하 가능한지 검사 
	/// 없으면 원래 X위치 리턴 
	/// </summary>
	private int GetIndexInHorizonal(Vector2 position) {
		// Tries the given row at offsets 0, -1 and +1, skipping out-of-bounds cells. The first
		// empty or DESTROYED non-barricade cell wins; otherwise the original x is returned.
		int y = (int)position.y;
		int x = (int)position.x;
		int[] offset = { 0, -1, 1 }; 

		for(int i = 0; i < offset.Length; i++) {
			if(!PieceUtils.IsBoundSafe(new Vector2(x + offset[i], y))) {
				continue;
			}
			GameObject piece = m_Spawner.PieceList[x + offset[i], y];
			if(piece == null) {
				x += offset[i];
				break;
			}
			else {
				Piece p = piece.GetComponent<Piece>();
				if(!p.IsBarricade) {
					if(p.Status == PIECE_STATUS.DESTROYED) {
						x += offset[i];
						break;
					}
				}
			}
		}
		return x;
	}

	/// <summary>
	/// 인접 폭탄 연쇄 작동 
	/// </summary>
	/// <param name="bombAffectedVect">폭탄 영향을 받는 인접 피스 리스트 </param>
	/// <param name="skipPos"> 스킵하는 후보 </param>
	/// <param name="delay"> 터지는 시간 간격 </param>
	public void DetonateBomb(List<Vector2> bombAffectedVect, Vector2 skipPos, int delay) {
		// Each call processes one wave of cells. Bombs hit in this wave add their own affected
		// cells, de-duplicated, to the next wave, which recurses with delay raised by one.
		bool isContinue = false;
		List<Vector2> additionalBombList = new List<Vector2>();

		foreach(Vector2 vect in bombAffectedVect) {
			if(vect == skipPos) {
				continue;
			}

			var piece = PieceUtils.GetObjectFromList(vect);
			if(piece == null) {
				continue;
			}


			Piece p = piece.GetComponent<Piece>();
			if(p.Status == PIECE_STATUS.DESTROYED) {
				continue;
			}

			if(p.PositionMap != this.PositionMap) {
				// Pieces other than this bomb get a base delay of 3, then the wave delay is added.
				// A call with delay 1 gives 4, and the next wave gives 5.
				p.RemoveDelayCount = 3;
			}

			// 영향을 받은 피스의 처리 
			if(p.Life <= 0 && p.Category != PIECE_CATEGORY.NEXT_AREA) {
				// Only pieces with no remaining life are destroyed, and NEXT_AREA pieces are never
				// destroyed here.
				p.RemoveDelayCount += delay;
				PieceUtils.BreakBarricade(vect);
				p.DestroyPiece();
			}

			// 영향을 받은 폭탄의 처리 
			if(p.IsBomb) {
				additionalBombList = additionalBombList
					.Union(m_Processor.GetBombAffectedPieces(p.PositionMap, p.Category, p.PieceType, p.RemoveColor, false, true))
					.Distinct()
					.ToList();
				
				if(p.Life == 0) {
					PuzzleManager.instance.MatchProcessor.CountDestroyedBomb(p);
				}

				PuzzleManager.instance.MatchProcessor.ResetBomb(p);

				isContinue = true;
			}
		}

		// 영향을 받은 폭탄이 존재 
		if(isContinue) {
			DetonateBomb(additionalBombList, skipPos, ++delay);
		}
	}

	/// <summary>
	/// 피스를 원래의 게임오브젝트로 돌려놓고 현재 리스트에서 제거 
	/// </summary>
	private void RecycleAndRemove() {
		// Returns the object to the spawner and clears its grid cell using the current
		// PositionMap. Status DESTROYED stops Update, and the renderer, hint and chest visuals are
		// reset for reuse.
		OnRemove();
		m_Renderer.AnimateGimicDestroy(PIECE_CATEGORY.NORMAL);
		
		PuzzleManager.instance.Spawner.Collect(this.gameObject);

		int y = (int)PositionMap.y;
		int x = (int)PositionMap.x;
		m_Spawner.PieceList[x, y] = null;
		Status = PIECE_STATUS.DESTROYED;
		m_Renderer.ToogleRenderer(false);
		m_IsVisible = false;
		m_Renderer.ChangeColor(Color.grey);
		m_destroyRoutine = null;
		Blink(false);
		m_Renderer.SwitchChestGauge(false);
		m_Renderer.ResetChestLifeMaterial();
	}

	/// <summary>
	/// 피스 파괴 연출 
	/// </summary>
	private IEnumerator SelfDestroyAnimation() {
		// Waits RemoveDelay and then the end of a frame before applying scoring, fever, coin,
		// time, sound and effects.
		yield return new WaitForSeconds(RemoveDelay);
		yield return new WaitForEndOfFrame();

		transform.localScale = m_DestroyScale;
		m_Renderer.AnimateGimicDestroy(Category);
		if(PieceType == PIECE_TYPE.TREASURE && Chest != null) {
			PuzzleManager.instance.EffectManager.PlayerChestOpenEffect(PositionMap, Chest.type, Chest.obj_kind);
		}

		if(!PuzzleManager.instance.TimeProcessor.IsEnd()) {
			PuzzleManager.instance.FeverProcessor.GainFever();
			PuzzleManager.instance.EffectManager.Burst(m_Transform.position, null);
		}
		PuzzleManager.instance.MatchProcessor.CountDestroyedPiece(this);

		PuzzleManager.instance.ScoreProcessor.AddScore(PieceType, Category);
		PuzzleManager.instance.CoinProcessor.AddCoin(Category);
		PuzzleManager.instance.TimeProcessor.TimeAddition(Category);

		AudioManager.PlayEffectAndCloseBefore(SE.COMBO_ONE, 1f);

		Vector3 pos = new Vector3(PositionMap.x, PositionMap.y, 0);
		// A colour-swapped piece plays effect id 100 instead of its own type.
		PIECE_TYPE type = (PIECE_TYPE)(IsColorSwapped ? 100 : (int)PieceType);

		PuzzleManager.instance.EffectManager.PlaySpriteEffect(pos, (int)(type));
		// Four frames of +0.05 grow the scale from 0.8 to 1.0 before the piece is recycled.
		for(int i = 0; i < 4; i++) {
			transform.localScale += m_DestroyAddingScale;
			yield return null;
		}

		m_Renderer.ToogleRenderer(false);
		m_IsVisible = false;

		ChangeDrawOrder(DEFAULT_DRAW_ORDER);
		RecycleAndRemove();
	}

	/// <summary>
	/// 해당 피스를 target이 있는 위치까지 이동하는 애니메이션 
	/// </summary>
	/// <param name="targetPiece"></param>
	private void MoveAnimation(Piece targetPiece) {
		OnMove();

		// A SOURCE piece is drawn one order higher so it stays above the piece it moves over.
		if(PieceOrder == PIECE_ORDER.SOURCE) {
			ChangeDrawOrder(m_Renderer.sortingOrder + 1);
		}

		// Animates to the target, then back to this piece's own position, then calls
		// OnEndMoveAnimation.
		m_Renderer.PlayMoveAnimation(targetPiece, PuzzleManager.MOVE_TIME, m_OrderScale[(int)PieceOrder], () => {
			m_Renderer.PlayMoveAnimation(this, PuzzleManager.MOVE_TIME, m_OrderScale[(int)PieceOrder], OnEndMoveAnimation);
		});
	}

	/// <summary>
	/// 이벤트 종료 판정 
	/// </summary>
	private void OnEndMoveAnimation() {
		// Undoes the SOURCE sorting bump: normal pieces return to DEFAULT_DRAW_ORDER, others step
		// back down by one.
		Status = PIECE_STATUS.IDLE;

		if(PieceOrder == PIECE_ORDER.SOURCE) {
			if(Category == PIECE_CATEGORY.NORMAL) {
				ChangeDrawOrder(DEFAULT_DRAW_ORDER);
			}
			else {
				ChangeDrawOrder(m_Renderer.sortingOrder - 1);
			}
		}

		PuzzleManager.instance.MatchProcessor.PieceMatchProcess(this);
	}

	private void Blink(bool isBlink) { 
		if(m_HintObject != null) {
			m_HintObject.SetActive(isBlink);
		}
	}

	/// <summary>
	/// Unloads unused assets each time a piece object is destroyed.
	/// </summary>
	private void OnDestroy() {
		Resources.UnloadUnusedAssets();
	}

	public void SetStatus(PIECE_STATUS status) {
		Status = status;
	}
	public void SetCategory(PIECE_CATEGORY category) {
		Category = category;
	}
	/// <summary>
	/// Setting the same category is a no-op, so Life is not reset.
	/// </summary>
	public void ChangeCategory(PIECE_CATEGORY category) {
		if(Category == category) {
			return;
		}

		SetCategory(category);

		// AREA and BREAKABLE_ONE_LIFE get 1 life, BREAKABLE_TWO_LIFE gets 2, and every other
		// category gets 0.
		switch(Category) {
		case PIECE_CATEGORY.AREA:
			Life = 1;
			break;
		case PIECE_CATEGORY.BREAKABLE_ONE_LIFE:
			Life = 1;
			break;
		case PIECE_CATEGORY.BREAKABLE_TWO_LIFE:
			Life = 2;
			break;
		default:
			Life = 0;
			break;
		}

		UpdateImage();
	}
	public void SetPieceType(PIECE_TYPE pieceType) {

		if(PieceType == pieceType) {
			return;
		}


		PieceType = pieceType;
		// Turning into COLOR awards a TIME or COIN piece's bonus immediately, then resets the
		// category to NORMAL via SetCategory, which leaves Life unchanged.
		if(PieceType == PIECE_TYPE.COLOR) {
			if(Category == PIECE_CATEGORY.TIME || Category == PIECE_CATEGORY.COIN) {
				PuzzleManager.instance.CoinProcessor.AddCoin(Category);
				PuzzleManager.instance.TimeProcessor.TimeAddition(Category);
			}

			SetCategory(PIECE_CATEGORY.NORMAL);
		}

		UpdateImage();
	}

	//---------------------------------------------------------------------------------------
	// 이벤트 Hook (Game Piece상속하는 스킬에 정의된 행위를 추가하거나 변경할수 있다 ) 
	//---------------------------------------------------------------------------------------
	protected virtual void OnInit() { } 
	protected virtual void OnMove() { }
	protected virtual void OnReach() { }
	protected virtual void OnDrop() { }
	protected virtual void OnMatch() { }
	protected virtual void OnShuffle() { }
	protected virtual void OnRemove() { }

	//---------------------------------------------------------------------------------------
	// Util 
	//---------------------------------------------------------------------------------------
	private float ClampMoveDis(float dis) {
		// Keeps a step 0.01 below CHECK_OFFSET.
		if(dis >= PuzzleManager.CHECK_OFFSET) {
			dis = PuzzleManager.CHECK_OFFSET - 0.01f;
		}
		return dis;
	}

	/// <summary>
	/// Checks only x, but returns the whole min or max vector when clamping.
	/// </summary>
	public static Vector3 ClampScale(Vector3 scale) {
		if(scale.x < minScale.x ) {
			return minScale;
		}

		if(scale.x > maxScale.x) {
			return maxScale;
		}

		return scale;
	}
}
