/*
 * Builds and refills a grid of piece objects, stored column-first in PieceList. Awake loads the
 * sprites, Start sizes the grid arrays, and Update runs Respawn once whenever IsRespawn is raised.
 * Respawn reads colour rates and gimmick counts from the data manager, destroys the current grid,
 * and has StartSpawn instantiate a full board, shuffle it and mark barricades. Later refills reuse
 * objects handed back through Collect. SpawnPiece fills each empty or destroyed cell through
 * Spawn, which may turn the piece into a treasure chest. RandomPiece reads m_Rates, so Respawn
 * must run before any spawning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// Piece spawner
/// Piece(젤리) 생산 매니저
/// </summary>

public class PieceSpawner : MonoBehaviour
{
    /* PRIVATE ATTRIBUTE */

    /// <summary>
    /// Sprite의 다중 load를 하기 위한 경로.
    /// </summary>
    private const string SPRITE_PATH = "Texture/BlockType";

    /// <summary>
    /// Raised from outside; Update clears it and rebuilds the board on the next frame.
    /// </summary>
    public bool IsRespawn = false;
    /// <summary>
    /// Template loaded in StartSpawn; its child sprite is overwritten before each Instantiate so
    /// each clone starts with the right image.
    /// </summary>
    GameObject PiecePrefab;
    public GameObject PiecesHolder;
    /// <summary>
    /// Indexed [column, row]; a null entry or a piece whose status is DESTROYED counts as an empty
    /// cell for SpawnPiece.
    /// </summary>
    public GameObject[,] PieceList;
    /// <summary>
    /// How many pieces each column has received in the current SpawnPiece pass, so that new pieces
    /// in one column stack upward instead of overlapping.
    /// </summary>
    private int[] RowIndexOfColumn;
    /// <summary>
    /// Set in Start; SpawnPiece does nothing until the grid arrays exist.
    /// </summary>
    private bool m_IsInitailSpawned;
    /// <summary>
    /// New pieces are placed this many rows above their own row index, on top of the board.
    /// </summary>
    private int SpawnPoint { get { return PuzzleDataManager.MaxRow; } }

    private List<string[]> m_DebugData;

    /// <summary>
    /// sprite array.
    /// </summary>
    [HideInInspector]
    public Sprite[] PieceSprites;

    /// <summary>
    /// 색상 별 피스 출현율.
    /// </summary>
    private float[] m_Rates;

    /// <summary>
    /// 기믹별 출현 횟수.
    /// </summary>
    private int[] m_Incidences;

    private bool m_TutorialSpawn;

    /// <summary>
    /// 임의 피스 색을 생성한다.
    /// </summary>
    public int RandomPiece {
        // Draws a value between 0 and 101 and walks the cumulative rates; with rates
        // {20,20,20,20,20}, a draw of 35 passes 20 and stops at 40, giving colour 1. A draw above
        // the total leaves the result at 0.
        get {
            float value = Random.Range ( 0f, 101f );
            float inc = 0f;
            int piece = 0;

            // A zero first rate switches to a uniform pick of colours 0 to 5, since the integer
            // Range excludes its upper bound.
            if ( m_Rates [ 0 ] == 0f ) {
                return Random.Range ( 0, 6 );
            }

            for ( int i = 0; i < m_Rates.Length; i++ ) {
                inc += m_Rates [ i ];
                if ( value <= inc ) {
                    piece = i;
                    break;
                }
            }
            return piece;
        }
    }

    /// <summary>
    /// 임의 기믹을 생성한다.
    /// </summary>
    public int RandomCategory {
        // Each slot with remaining count gets one draw from 0 to Length, hitting with chance
        // 1/(Length+1), which is 1/4 for three slots. A hit spends one count, and a later hit
        // overrides an earlier one. With no hit the result is NORMAL.
        get {
            PIECE_CATEGORY category = PIECE_CATEGORY.NORMAL;
            for ( int i = 0; i < m_Incidences.Length; i++ ) {
                if ( m_Incidences [ i ] > 0 ) {
                    var random1 = Random.Range ( 0, m_Incidences.Length + 1 );
                    if ( random1 == i ) {
                        m_Incidences [ i ]--;
                        category = PuzzleDataManager.ConvertIncidenceToCategory ( i );
                    }
                }
            }

            return ( int ) category;
        }
    }

    /// <summary>
    /// 프리팹에 렌더링 되는 스프라이트.
    /// </summary>
    private Sprite PrefabSprite {
        set {
            // Writes the sprite onto the template's "Render" child, so it must be set before the
            // template is instantiated.
            PiecePrefab.transform.Find ( "Render" ).GetComponent<SpriteRenderer> ().sprite = value;
        }
    }

    /// <summary>
    /// 피스 스프라이트 로드.
    /// </summary>
    private void LoadPieceSprites()
    {
        // Sprites are found later by name in the "type_category" form built by GetSpriteName.
        PieceSprites = Resources.LoadAll<Sprite>( SPRITE_PATH );
    }

    /// <summary>
    /// Loading here, before Start, makes the sprites available before any spawn.
    /// </summary>
    private void Awake() {
        LoadPieceSprites();
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start ()
    {
        PieceList = new GameObject [ PuzzleDataManager.MaxColumn, PuzzleDataManager.MaxRow ];
        RowIndexOfColumn = new int [ PuzzleDataManager.MaxColumn ];
        m_IsInitailSpawned = true;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        // The flag is cleared before rebuilding, so one request yields one rebuild.
        if ( IsRespawn ) {
            IsRespawn = false;
            Respawn();
        }
    }

    /// <summary>
    /// 스프라이트 이름으로 스프라이트 검색.
    /// </summary>
    /// <returns>The sprite by name.</returns>
    /// <param name="spriteName">Sprite name.</param>
    public static Sprite GetSpriteByName( string spriteName ) {
        // Linear search of the active spawner's sprites; yields null when no sprite has that name.
        return PuzzleManager.instance.Spawner.PieceSprites.FirstOrDefault ( s => {
            return s.name == spriteName;
        } );
    }

    /// <summary>
    /// 스프라이트 명.
    /// </summary>
    /// <returns>The sprite name.</returns>
    /// <param name="type">Type.</param>
    /// <param name="cat">Cat.</param>
    public static string GetSpriteName( int type, int cat ) {
        // Type 2 with category 0 gives "2_0".
        return string.Format ( "{0}_{1}", type, cat );
    }

    /// <summary>
    /// 스프라이트 명.
    /// </summary>
    /// <returns>The sprite name.</returns>
    /// <param name="type">Type.</param>
    /// <param name="cat">Cat.</param>
    public static string GetSpriteName( PIECE_TYPE type, PIECE_CATEGORY cat ) {
        return GetSpriteName ( ( int ) type, ( int ) cat );
    }

    /// <summary>
    /// 스타트 스폰. (1회.)
    /// </summary>
    private void StartSpawn()
    {
        // 튜토리얼 특정 부분에서 폭탄 생성.
        var bombIndex = Random.Range (
            0,
            PuzzleDataManager.MaxRow * PuzzleDataManager.MaxColumn
        );

        // The template is deactivated, so clones start inactive until each is set up and switched
        // on.
        PiecePrefab = ResourceManager.LoadPrefab( "Prefabs/Piece" );
        PiecePrefab.SetActive(false);
        for (int Row = PuzzleDataManager.MaxRow - 1; 0 <= Row; Row--)
        {
            for (int i = 0; i < PuzzleDataManager.MaxColumn; i++)
            {
                var type = RandomPiece;
                var cat  = 0;

                // Flat cell index compared with bombIndex and with the tutorial bomb list; with
                // MaxRow 8, column 3 in row 2 gives 19.
                var index = i + ( Row * PuzzleDataManager.MaxRow );
                if ( index == bombIndex ) {
                    // Before the tutorial is finished, only the cell chosen by bombIndex gets a
                    // gimmick, with a category from 1 to 3.
                    if ( !StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone ) {
                        cat = Random.Range ( 1, 4 );
                    }
                }

                // Template sprite for this colour and category, for example "4_0" for a plain
                // colour 4 piece.
                PrefabSprite = GetSpriteByName ( GetSpriteName ( type, cat ) );

                GameObject newBlock = GameObject.Instantiate( PiecePrefab );
                Vector3 SpawnPosition = Vector3.zero;
                SpawnPosition.x = i;
                SpawnPosition.y = Row + SpawnPoint;
				SpawnPosition.z = 0f;

                newBlock.SetActive(true);
                newBlock.transform.SetParent(PiecesHolder.transform);
                newBlock.transform.localPosition = SpawnPosition;
                newBlock.name = i + "_" + Row;

                Piece piece = newBlock.GetComponent<Piece>();
                piece.PieceType = ( PIECE_TYPE ) type;

                // After the tutorial, categories come from the incidence counts and the
                // start-appear list may override them; before it, only the bomb cell differs from
                // 0.
                if ( StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone ) {
                    piece.Category = ( PIECE_CATEGORY ) RandomCategory;
                    Skill_StartAppearBombCheck( index, piece );
                } else {
                    piece.Category = ( PIECE_CATEGORY ) cat;
                }
                // Life depends on Category, so it is set only after the category is final.
                SetupPieceLife( piece );

                piece.PositionMap = new Vector2(i, Row);
                piece.BaseIndex = Row;

                piece.UpdateImage();
				// Shuffles along a direction only from index 2 on, once two earlier cells exist in
				// that direction.
				if (i >= 2) {
					PieceUtils.ColumnShuffle (piece);
				}
				if (Row >= 2) {
					PieceUtils.RowShuffle (piece);
				}

                PieceList[i,Row] = newBlock;
            }
        }

        // 피스를 먼저 전부 만들어 두고 셔플.
        for ( int Row = 0; Row < PuzzleDataManager.MaxRow; Row++ ) {
            for ( int i = 0; i < PuzzleDataManager.MaxColumn; i++ ) {

                // This second pass runs after the whole grid exists, so it can read any cell
                // through PieceUtils.
                var obj = PieceUtils.GetObjectFromList( i, Row );
                if ( Row >= 2 ) {
                    PieceUtils.RowShuffle ( obj.GetComponent<Piece>() );
                }
                if ( i >= 2 ) {
                    PieceUtils.ColumnShuffle( obj.GetComponent<Piece>() );
                }
            }
        }

        // 셔플 후 장애물 인덱스 세팅.
        PieceUtils.SearchBarricades();
    }

    /// <summary>
    /// 피스 생명 설정.
    /// </summary>
    /// <param name="piece">타입.</param>
    private void SetupPieceLife( Piece piece ) {
        // Only these categories set Life; any other category leaves Life unchanged.
        switch ( piece.Category ) {
            case PIECE_CATEGORY.AREA:               piece.Life = 1; break;
            case PIECE_CATEGORY.BREAKABLE_ONE_LIFE: piece.Life = 1; break;
            case PIECE_CATEGORY.BREAKABLE_TWO_LIFE: piece.Life = 2; break;
        }
    }

    /// <summary>
    /// 재활용 큐에 오브젝트를 넣음.
    /// </summary>
    /// <param name="destroyedObject">Destroyed object.</param>
    public void Collect( GameObject destroyedObject )
    {
        // Spawn can only place pieces that were queued here, so destroyed pieces must be collected
        // before SpawnPiece refills their cells.
        m_RecycleObjects.Enqueue( destroyedObject );
    }

    /// <summary>
    /// 재활용 큐.
    /// </summary>
    Queue<GameObject> m_RecycleObjects = new Queue<GameObject>();

    /// <summary>
    /// 위쪽에서 다시 생성.
    /// </summary>
    /// <param name="x">열.</param>
    /// <param name="y">행.</param>
    public void Spawn( int x, int y )
    {
        // 랜덤색을 생성한다.
        var type = RandomPiece;
        // Colour and chest are drawn before the queue check, so both draws happen even when no
        // piece is spawned.
        var chest = PuzzleManager.instance.DataManager.ChestLottery ();

        // 재활용 큐에 오브젝트가 없을 때 종료.
        if ( m_RecycleObjects.Count <= 0 )
        {
            return;
        }

        GameObject newPiece = m_RecycleObjects.Dequeue();
        Vector3 SpawnPosition = new Vector3 ();
        SpawnPosition.x = x;
        // The first refill in a column sits at MaxRow above row 0, the next at MaxRow + 1, and so
        // on.
        SpawnPosition.y = RowIndexOfColumn [ x ] + SpawnPoint;
		SpawnPosition.z = 0f;

        newPiece.transform.localPosition = SpawnPosition;
        Piece piece = newPiece.GetComponent<Piece>();

        // Clears the state left from the object's previous use before it is set up again.
        piece.ResetStatus ();

        // 상자 타입일 경우 상자 설정 후 생성.
        if ( chest != null ) {
            AudioManager.PlayEffect ( AudioConstants.SE ( SE.TREASURE_APPEAR ), 1f, 128 );
            piece.PieceType = PIECE_TYPE.TREASURE;
            piece.Category  = PIECE_CATEGORY.NORMAL;
            piece.Chest     = chest;

            piece.Life              = chest.hp; 
            // A chest with 4 hp gets a rate of 0.25, so its hp steps add up to a full gauge of 1.
            piece.ChestGaugeRate    = 1.0f / chest.hp; 

        //  일반 피스의 칼라 생성.
        } else {
            piece.PieceType = ( PIECE_TYPE ) type;
            piece.Category  = ( PIECE_CATEGORY ) RandomCategory;
        }

        piece.PositionMap = new Vector2(x, y);
        piece.BaseIndex = y;

        piece.UpdateImage();

        PieceList [ x, y ] = newPiece;
        // Moves the next spawn in this column one row higher.
        RowIndexOfColumn[x]++;
    }

    /// <summary>
    /// 피스 생성.
    /// </summary>
    public void SpawnPiece()
    {
        if ( m_IsInitailSpawned ) {
            for ( int i = 0; i < PuzzleDataManager.MaxColumn; i++ ) {
                // Counters restart at every pass, so refills stack from SpawnPoint again.
                RowIndexOfColumn[ i ] = 0;

                for ( int Row = 0; Row < PuzzleDataManager.MaxRow; Row++ ) {

                    // 만약 진행이 불가능하다면 넘김.
                    if ( PieceUtils.IsBarricadeHalt( i, Row ) ) {
                        continue;
                    }

                    // Cells blocked by barricades are skipped, so their pieces are never replaced
                    // in this pass.
                    if ( IsSpawnable( PieceList [ i, Row ] ) ) {
                        Spawn( i, Row );
                    }
                }
            }
        }
    }

    /// <summary>
    /// 리스폰.
    /// </summary>
    private void Respawn()
    {
        // Rates and counts are refreshed before StartSpawn draws from them.
        m_Rates       = PuzzleManager.instance.DataManager.ColorRates;
        m_Incidences  = PuzzleManager.instance.DataManager.Incidences;

        for (int Row = 0; Row < PuzzleDataManager.MaxRow; Row++)
        {
            for (int i = 0; i < PuzzleDataManager.MaxColumn; i++)
            {
                if (PieceList[i, Row] != null)
                {
                    // Old pieces are destroyed; StartSpawn then overwrites every grid entry.
                    Destroy(PieceList[i, Row]);
                }
            }
        }
        StartSpawn();
    }

    /// <summary>
    /// 스폰가능 체크.
    /// </summary>
    /// <returns><c>true</c>, if spawnable was ised, <c>false</c> otherwise.</returns>
    /// <param name="chkObj">Chk object.</param>
    private bool IsSpawnable( GameObject chkObj )
    {
        // Reads the Piece component only when the object exists, thanks to the short-circuit.
        return ( chkObj == null || chkObj.GetComponent<Piece>().Status == PIECE_STATUS.DESTROYED );
    }

    /// <summary>
    /// Piece 리스트 배열 오브젝트 참조 해제.
    /// </summary>
    private void OnDestroy() {
        Destroy ( PiecePrefab );
        PiecePrefab = null;
        PieceSprites = null;
    }

    #region SKILL.

    /// <summary>
    /// 튜토리얼 - 시작 시 생성 폭탄.
    /// </summary>
    public List< StartAppear.PieceData > StartAppearBombs = new List< StartAppear.PieceData >();

    /// <summary>
    /// Applies the first queued bomb whose IntIndex matches this cell, and only to normal pieces. A
    /// colour bomb changes the type and keeps the category; any other entry replaces the category.
    /// The entry is then removed so it is used once, and the loop stops right after the removal.
    /// </summary>
    void Skill_StartAppearBombCheck( int index, Piece piece ) {
        if ( StartAppearBombs == null || StartAppearBombs.Count == 0 ) {
            return;
        }
        if ( !piece.IsNormalPiece ) {
            return;
        }

        for ( int i = 0; i < StartAppearBombs.Count; i++ ) {
            var data = StartAppearBombs [ i ];
            if ( data.IntIndex == index ) {
                if ( data.IsColorBomb ) {
                    piece.PieceType = PIECE_TYPE.COLOR;
                } else {
                    piece.Category  = data.Category;
                }

                StartAppearBombs.RemoveAt ( i );
                break;
            }
        }
    }

    #endregion
}
