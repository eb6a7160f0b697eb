/*
 * Turns touch gestures into piece swaps on the puzzle board and also drives the idle-hint timer
 * and an optional random bot. Lean Touch finger events select the piece under the finger. A drag
 * picks the neighbour one cell over, and MatchAndUndo hands the pair to the puzzle processor and
 * then blocks touch for a short countdown that Update runs down. m_Lock, m_InputLock and m_UseBot
 * gate the touch handlers. m_LastInputTime is shared by swaps, the hint machine and
 * ResetLastInputTime to measure idle time.
 */
using UnityEngine;

public class PieceInput : MonoBehaviour
{
    [SerializeField]
    private Camera m_PuzzleCamera;
    private GameObject m_TargetPiece;
    private GameObject m_SelectedPiece;
    private bool m_InputLock = false;
    private bool m_UseBot = false;
    private bool m_Lock = false;
    private float m_LastInputTime = 0f;
    private float m_LastBotTime = 0f;
    private ItemProcess m_ItemProcessor;
    /// <summary>
    /// Negated world position of the pieces holder, read once in Start, so adding it to a world
    /// point gives a position relative to the holder.
    /// </summary>
    private Vector2 m_HolderOffset;
    private Vector2 m_touchPos;
    private Vector2 m_targetIndex;

    private const float TOUCH_LOCK_TIME = 0.2f;
    /// <summary>
    /// Remaining lock time; it is refilled to TOUCH_LOCK_TIME whenever the countdown ends, so every
    /// lock lasts the full 0.2 s.
    /// </summary>
    private float m_TouchBlockTime = TOUCH_LOCK_TIME;
    private const float BOT_HALT_TIME = 0.25f;
    private const float DRAG_CHECK_DISTANCE = 10f;
    private const float SHOW_HINT_TIME = 3f;
    private const float HINT_WAIT_TIME = 0.5f;
	private const int MOVE_LIMIT = 1;

    public static Vector2 ROUNDING_OFFSET = new Vector2(0.5f, 0.5f);

    private void Start()
    {
        // Pushing the last input time 3 s ahead delays hints: building starts 3.5 s and the first
        // blink 6 s after Start, once the processor has started.
        m_LastInputTime = Time.realtimeSinceStartup + SHOW_HINT_TIME;
        m_LastBotTime = Time.realtimeSinceStartup;

        m_ItemProcessor = PuzzleManager.instance.ItemProcessor;

        var offset = PuzzleManager.instance.Spawner.PiecesHolder.transform.position;
        m_HolderOffset = new Vector2(offset.x, offset.y) * -1;
    }

    public void Lock()
    {
        m_Lock = true;
    }

    public void UnLock()
    {
        m_Lock = false;
    }

    public void OnEnable()
    {
        // OnFingerSet fires on every frame a finger stays down, which makes OnDrag a per-frame
        // check; OnDisable removes all three handlers from the static events.
        Lean.Touch.LeanTouch.OnFingerDown += OnFingerDown;
        Lean.Touch.LeanTouch.OnFingerUp += OnFingerUp;
        Lean.Touch.LeanTouch.OnFingerSet += OnDrag;
    }

    public void OnDisable()
    {
        Lean.Touch.LeanTouch.OnFingerDown -= OnFingerDown;
        Lean.Touch.LeanTouch.OnFingerUp -= OnFingerUp;
        Lean.Touch.LeanTouch.OnFingerSet -= OnDrag;
    }

    private void OnFingerDown(Lean.Touch.LeanFinger finger)
    {
        if (m_UseBot) return;
        if (m_Lock) return;

        GameObject obj = GetTouchedObject((Vector3)finger.ScreenPosition);
        if (obj == null) return;

        Piece piece = obj.GetComponent<Piece>();
        if (piece == null) return;
        if (piece.IsTouchable == false) return;
        if (m_SelectedPiece != null)
        {
            RemoveSelectEffect(m_SelectedPiece);
        }
        // With item button 0 selected, a touch destroys the touched piece at once instead of
        // selecting it.
        if (IsUsingHammer())
        {
            PuzzleManager.instance.MatchProcessor.DestroyProcess(new Vector2(-1f, -1f), piece);
        }
        else
        {
            m_SelectedPiece = obj;
            AudioManager.PlayEffect(AudioConstants.SE(SE.TOUCH));
            AddSelectEffect(m_SelectedPiece);
        }
        obj = null;
    }

    private void OnFingerUp(Lean.Touch.LeanFinger finger)
    {
        // Runs even while the bot or a lock is active, so no highlight is left behind.
        if (m_SelectedPiece != null)
        {
            RemoveSelectEffect(m_SelectedPiece);
            m_SelectedPiece = null;
        }
    }

    private void OnDrag(Lean.Touch.LeanFinger finger)
    {
        if (m_SelectedPiece == null) return;
        if (m_SelectedPiece.GetComponent<Piece>() == null) return;
        if (m_InputLock) return;
		if (m_UseBot) return;
        if (m_Lock) return;

		float xDeltaAbs = Mathf.Abs(finger.ScreenDelta.x);
		float yDeltaAbs = Mathf.Abs(finger.ScreenDelta.y);

		// Skips frames whose horizontal and vertical movement differ by under 10 pixels. Example:
		// delta (25, -8) gives 17, passes, and moves right since 25 > 8; delta (12, 9) gives 3 and
		// is skipped.
		if (Mathf.Abs(xDeltaAbs - yDeltaAbs) < DRAG_CHECK_DISTANCE) return;

		Vector2 srcPos = m_SelectedPiece.GetComponent<Piece>().PositionMap;

		// Each branch needs one axis to dominate, so at most one direction fires per frame; a
		// positive y delta targets row + 1, the same step the bot calls up.
		if(finger.ScreenDelta.x < -yDeltaAbs)
		{
			AudioManager.PlayEffectAndCloseBefore(SE.HINPUT, 1f);
			MovePiece(srcPos + new Vector2(-MOVE_LIMIT, 0f));
		}
		else if (finger.ScreenDelta.x > yDeltaAbs)
		{
			AudioManager.PlayEffectAndCloseBefore(SE.HINPUT, 1f);
			MovePiece(srcPos + new Vector2(MOVE_LIMIT, 0f));
		}
		else if (finger.ScreenDelta.y < -xDeltaAbs)
		{
			AudioManager.PlayEffect(AudioConstants.SE(SE.VINPUT));
			MovePiece(srcPos + new Vector2(0f, -MOVE_LIMIT));
		}
		else if (finger.ScreenDelta.y > xDeltaAbs)
		{
			AudioManager.PlayEffect(AudioConstants.SE(SE.VINPUT));
			MovePiece(srcPos + new Vector2(0f, MOVE_LIMIT));
		}
    }

    private void MovePiece(Vector2 targetPos)
    {
        m_TargetPiece = PieceUtils.GetObjectFromList(targetPos);

        // With no neighbour or an untouchable piece the selection is kept, so dragging another way
        // can still try a swap.
        if (m_TargetPiece == null) return;
        if (m_TargetPiece.GetComponent<Piece>().IsTouchable == false) return;
        if (m_SelectedPiece.GetComponent<Piece>().IsTouchable == false) return;

        if (IsValidDistance(m_SelectedPiece, m_TargetPiece))
        {
            MatchAndUndo(m_SelectedPiece, m_TargetPiece);
        }
        else
        {
            RemoveSelectEffect(m_SelectedPiece);
            m_SelectedPiece = null;
            m_TargetPiece = null;
        }
    }

    private void Update()
    {
        // The lock counts down with Time.deltaTime and so follows the time scale, while the bot
        // and hint timers use real time.
        if (m_InputLock) InputLockCountDown();
        if (m_UseBot) BotMachine();
        HintMachine();
    }

    private void InputLockCountDown()
    {
        if (m_TouchBlockTime > 0f)
        {
            m_TouchBlockTime -= Time.deltaTime;
        }
        if (m_TouchBlockTime <= 0f)
        {
            m_InputLock = false;
            m_TouchBlockTime = TOUCH_LOCK_TIME;
        }
    }

    /// <summary>
    /// Makes one random move attempt: a random cell (integer Random.Range excludes the upper bound,
    /// so row runs 0 to MaxRow - 1) and a random direction. Any missing or untouchable piece ends
    /// the attempt silently, and BotMachine retries 0.25 s later. It does not check m_Lock or
    /// m_InputLock.
    /// </summary>
    private void Bot()
    {
        int row = UnityEngine.Random.Range(0, PuzzleDataManager.MaxRow);
        int column = UnityEngine.Random.Range(0, PuzzleDataManager.MaxColumn);
        GameObject srcObj = PieceUtils.GetObjectFromList(column, row);

        if (srcObj == null) return;
        if (srcObj.GetComponent<Piece>().IsTouchable == false) return;

        int targetDirection = UnityEngine.Random.Range(0, 4);
        GameObject destObj = null;
        switch (targetDirection)
        {
            case 0:
                // left
                Vector2 left = new Vector2(column - 1, row);
                if (PieceUtils.IsBoundSafe(left) == false) return;
                destObj = PieceUtils.GetObjectFromList(left);
                break;
            case 1:
                // right
                Vector2 right = new Vector2(column + 1, row);
                if (PieceUtils.IsBoundSafe(right) == false) return;
                destObj = PieceUtils.GetObjectFromList(right);
                break;
            case 2:
                // up
                Vector2 up = new Vector2(column, row + 1);
                if (PieceUtils.IsBoundSafe(up) == false) return;
                destObj = PieceUtils.GetObjectFromList(up);
                break;
            case 3:
                // down
                Vector2 down = new Vector2(column, row - 1);
                if (PieceUtils.IsBoundSafe(down) == false) return;
                destObj = PieceUtils.GetObjectFromList(down);
                break;
        }

        if (destObj == null) return;
        if (destObj.GetComponent<Piece>().IsTouchable == false) return;

        MatchAndUndo(srcObj, destObj);
    }

    private void AddSelectEffect(GameObject obj)
    {
        if (obj != null)
        {
            obj.GetComponent<Piece>().OnSelect();
        }
    }

    private void RemoveSelectEffect(GameObject obj)
    {
        if (obj != null && obj.GetComponent<Piece>() != null)
        {
            obj.GetComponent<Piece>().OnDeselect();
        }
    }

    private GameObject GetTouchedObject(Vector3 screenPos)
    {
        // Example: world point (2.3, 1.8) with the holder at (1, 0) gives (2.3 + 0.5 - 1, 1.8 +
        // 0.5 - 0) = (1.8, 2.3), which is bounds-checked before the lookup.
        m_touchPos = (Vector2)m_PuzzleCamera.ScreenToWorldPoint(screenPos);
        m_targetIndex = (m_touchPos + ROUNDING_OFFSET + m_HolderOffset);
        if (PieceUtils.IsBoundSafe(m_targetIndex) == false) return null;
        return PieceUtils.GetObjectFromList(m_targetIndex);
    }

    private void MatchAndUndo(GameObject srcObj, GameObject destObj)
    {
        // Counts as input for the hint timer and locks touch; clearing the selection afterwards
        // stops the same drag from making a second swap once the lock ends.
        m_LastInputTime = Time.realtimeSinceStartup;
        m_InputLock = true;

        RemoveSelectEffect(srcObj);
        PuzzleManager.instance.Processor.MatchAndUndo(srcObj, destObj);

        m_SelectedPiece = null;
        m_TargetPiece = null;
    }

    /// <summary>
    /// Accepts only orthogonal neighbours by local position. (3, 2) and (4, 2) give 1 and 0 and are
    /// accepted. (3, 2) and (4, 3) give 1 and 1 and are rejected, and a piece compared with itself
    /// gives 0 and 0 and is rejected too.
    /// </summary>
    private bool IsValidDistance(GameObject srcObj, GameObject destObj)
    {
        if (srcObj == null || destObj == null) return false;

        Vector3 localSrc = srcObj.transform.localPosition;
        Vector3 localDest = destObj.transform.localPosition;
        float distX = Mathf.Abs(localSrc.x - localDest.x);
        float distY = Mathf.Abs(localSrc.y - localDest.y);
        if (distX > 1f || distY > 1f) return false;
        if (distX - distY == 0) return false;    // aslant

        return true;
    }

    private void HintMachine()
    {
        if (PuzzleManager.instance.Processor.IsStarted == false) return;

        // After 0.5 s idle, MakeHint is called every frame until the 3 s mark; there the hint
        // blinks and the timer restarts, so an idle player sees a blink every 3 s.
        if (Time.realtimeSinceStartup - m_LastInputTime >= HINT_WAIT_TIME)
        {
            PieceUtils.MakeHint();
        }
        if (Time.realtimeSinceStartup - m_LastInputTime >= SHOW_HINT_TIME)
        {
            m_LastInputTime = Time.realtimeSinceStartup;
            PieceUtils.BlinkHint();
        }
    }

    private void BotMachine()
    {
        float gap = Time.realtimeSinceStartup - m_LastBotTime;
        if (gap >= BOT_HALT_TIME)
        {
            m_LastBotTime = Time.realtimeSinceStartup;
            Bot();
        }
    }

    /// <summary>
    /// While on, finger down and drag are ignored, but finger up still clears a selection.
    /// </summary>
    public void ToogleBot()
    {
        m_UseBot = !m_UseBot;
    }

    private bool IsUsingHammer()
    {
        bool isSelected = false;
        // A missing button counts as not selected.
        var button = m_ItemProcessor.GetItemButtonById(0);
        isSelected = button != null ? button.isSelected : false;
        return isSelected;
    }

    public void ResetLastInputTime()
    {
        m_LastInputTime = Time.realtimeSinceStartup;
    }
}
