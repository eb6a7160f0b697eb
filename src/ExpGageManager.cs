/*
 * Animates an experience gauge image and a level number through zero or more level-ups, one frame
 * at a time from Update. SetData looks up required-experience thresholds through the master data
 * manager and turns the old and new experience into start and end fill ratios. It also sets how
 * many level-ups to play and, when experience rose, arms step 0. Update then runs a small state
 * machine: step 0 grows the fill, step 1 slides the level-up image into place and raises the shown
 * level, and step 2 hides the image and either stops or refills from zero. m_Wait delays the
 * sequence and m_FrameAnime sets how many frames each phase lasts.
 */
using UnityEngine;
using UnityEngine.UI;


public class ExpGageManager : MonoBehaviour
{

	// lv数字
	[SerializeField] private NumberManager m_NumLv = null;

	// ゲージ
	[SerializeField] private Image m_ImgGageExp = null;

	// lvUpの文字
	[SerializeField] protected Image m_ImgLvUp = null;

	/// <summary>
	/// Default frame count for each animation phase; Awake copies it into m_FrameAnime.
	/// </summary>
	private static  int DeraultFrameAnime = 20;
	/// <summary>
	/// How far below its resting y the level-up image starts; step 1 closes this gap over
	/// m_FrameAnime frames, e.g. 4.0 / 20 = 0.2 per frame.
	/// </summary>
	private static float MoveDistanceAnimeLvUp = 4.0f;

	// マスターデータマネージャ
	private MasterDataManager m_MstDtMng;

	// アニメにおけるフレーム数
	public int m_FrameAnime { get; set; }

	// ゲージを動かすまでの待機フレーム数
	public int m_Wait { get; set; }

	/// <summary>
	/// Level-ups still to play; -1 until SetData runs. Step 2 decrements it once per pass, so a
	/// single level-up goes 1 then 0, and the 0 pass plays the final partial fill.
	/// </summary>
	private int m_numUpLV = -1;
	/// <summary>
	/// State-machine step: 0 fill, 1 level-up image, 2 finish. -1 means idle, which IsRunning
	/// reports.
	/// </summary>
	private int m_stepGageAnime = -1;

	public bool IsRunning
	{
		get { return m_stepGageAnime != -1; }
	}

	/// <summary>
	/// Fill ratios within the current level's span; the end ratio is clamped to 1 where step 0
	/// applies it.
	/// </summary>
	private float m_gageExpEnd;
	private float m_gageExpStart;
	/// <summary>
	/// Remaining downward offset of the level-up image, counting from MoveDistanceAnimeLvUp to 0
	/// during step 1.
	/// </summary>
	private float m_moveLvUp;
	/// <summary>
	/// Working position of the level-up image; the _y field keeps the resting y captured when a
	/// level-up starts.
	/// </summary>
	private Vector3 m_posMoveLvUp;
	private float m_posMoveLvUp_y;
	private Color m_colorLvUp;
	/// <summary>
	/// Alpha added each step-1 frame when the image has no Animator.
	/// </summary>
	private float m_addAlpha;

	/// <summary>
	/// Thresholds from GetExp; SetData first fills them for the new level and then, when animating,
	/// overwrites them with the old level's values.
	/// </summary>
	private int need_exp_now;
	private int need_exp_next;


	private void Awake()
	{
		// マスターデータマネージャ取得
		m_MstDtMng = StaticMonoBehaviour<MasterDataManager>.instance;



		// それぞれ初期化
		m_FrameAnime = DeraultFrameAnime;
		// Ensures Update does not skip frames unless a caller sets a wait.
		m_Wait = 0;

		// LvUpの文字は消しておく
		m_ImgLvUp.gameObject.SetActive( false );
	}
	/// <summary>
	/// Makes the level-up image transparent so reactivating it later does not flash it at full
	/// opacity.
	/// </summary>
	protected virtual void Start()
	{
		//LvUpの文字を透明にする
		Helper.SetAlpha( m_ImgLvUp, 0.0f );
	}

	private void Update()
	{
		// 待機
		if( 0 < m_Wait )
		{
			// Each waiting frame is consumed before any gauge motion, e.g. m_Wait = 10 delays the
			// sequence by 10 frames.
			m_Wait--;
			return;
		}

		// ゲージアニメ 番号
		if( 0 <= m_numUpLV && 0 <= m_stepGageAnime )
		{
			// Both counters default to -1, so nothing runs until SetData arms step 0.
			switch( m_stepGageAnime )
			{

				// ゲージを伸ばす
				case 0:
					{
						float increase;	// ゲージの増加量
						float gageEnd;	// ゲージの終端値

						// While level-ups remain, the gauge fills to full at 1/m_FrameAnime per
						// frame. On the last level the rate is chosen so that start to end takes
						// m_FrameAnime frames, e.g. 0.2 to 0.7 over 20 frames is 0.025 per frame.
						if( 0 < m_numUpLV )
						{
							// ゲージを伸ばす量
							increase = 1.0f / m_FrameAnime;
							gageEnd = 1.0f;
						}
						else
						{
							// ゲージを伸ばす量
							increase = ( m_gageExpEnd - m_gageExpStart ) / m_FrameAnime;
							// If end equals start, the increase is 0 and the check below ends the
							// step on the first frame.
							gageEnd = Mathf.Min( m_gageExpEnd, 1.0f );
						}

						// ゲージ伸ばす
						m_ImgGageExp.fillAmount += increase;

						// もし伸びきったら
						if( gageEnd <= m_ImgGageExp.fillAmount )
						{
							// 伸ばすのを止める
							m_ImgGageExp.fillAmount = gageEnd;

							// まだレベルアップするなら
							if( 0 < m_numUpLV )
							{
								// レベルアップの処理に移る
								Debug.Log( "go lv up anime" );
								// Enters step 1 with the image at its full offset and shows it
								// there.
								m_stepGageAnime = 1;
								m_moveLvUp = MoveDistanceAnimeLvUp;
								LvUpImage_OnUpdateStart();
							}
							else
							{
								// No level-ups left; step 2 will take m_numUpLV below zero and
								// stop.
								Debug.Log( "go end" );
								// 終わりの処理に移る
								m_stepGageAnime = 2;
							}
						}
					}
					break;


				// LvUpの文字を移動させるなどの処理
				case 1:
					{
						// 文字を動かす
						m_moveLvUp = m_moveLvUp - ( MoveDistanceAnimeLvUp / m_FrameAnime );

						// 伸びきったら
						if( m_moveLvUp <= 0.0f )
						{
							// Clamps the offset and moves on to step 2. LvUpImage_OnUpdate still
							// runs this frame, so the image ends exactly at rest.
							m_moveLvUp = 0.0f;
							m_stepGageAnime++;

							// レベルアップする
							OnLevelUp();
						}

						// LvUpの文字 等の更新
						LvUpImage_OnUpdate();
					}
					break;


				// 終わらせる
				case 2:
					{
						// Example for levels 3 to 5 (m_numUpLV 2): fill to full, show level 4,
						// count drops to 1 and the fill restarts. Fill to full again, show level
						// 5, count drops to 0 and, with end below 1, the fill restarts. Step 0
						// then fills from 0 to the end ratio, and the count drops to -1, which
						// stops. When the last level-up lands on a full gauge (0 and end at least
						// 1), the extra fill is skipped.
						m_numUpLV--;
						Debug.Log( "---------- m_numUpLV : " + m_numUpLV );

						LvUpImage_OnUpdateEnd();

						// 今回で終わるなら
						if( m_numUpLV < 0 || ( m_numUpLV == 0 && 1.0f <= m_gageExpEnd ) )
						{
							// 終わり
							m_stepGageAnime = -1;
						}
						else
						{
							// ゲージ伸ばすのを最初からやる
							m_stepGageAnime = 0;
							// Zero start makes the last-level rate cover the whole distance from
							// an empty gauge.
							m_gageExpStart = 0.0f;
							m_ImgGageExp.fillAmount = 0.0f;
						}
					}
					break;
			}
		}
	}


	/// <summary>
	/// 必要経験値を返す関数
	/// </summary>
	/// <returns>必要経験値</returns>
	/// <param name="type">ユーザーか、フロントか、スキルか</param>
	/// <param name="level">現在レベル</param>
	protected int GetExp( TypeExp type, int level )
	{
		// Returns the threshold experience for the level from the matching master-data table, or
		// -1 when no record exists or the type is unknown. SetData reads -1 as having no such
		// level. SUPPORT reads the same table as FRONT.
		switch( type )
		{

			// ユーザー
			case TypeExp.USER:
				if( m_MstDtMng.GetExpPlayerByLevel( level ) != null ) { return m_MstDtMng.GetExpPlayerByLevel( level ).exp; }	else { return -1; }

			// フロント
			case TypeExp.FRONT:
				if( m_MstDtMng.GetExpFrontByLevel( level ) != null ) { return m_MstDtMng.GetExpFrontByLevel( level ).exp; }	else { return -1; }

			// フォロー
			case TypeExp.SUPPORT:
				if( m_MstDtMng.GetExpFrontByLevel(level) != null ) { return m_MstDtMng.GetExpFrontByLevel(level).exp; }	else { return -1; }

			// スキル
			case TypeExp.SKILL:
				if( m_MstDtMng.GetExpSkillByLevel( level ) != null ) { return m_MstDtMng.GetExpSkillByLevel( level ).exp; }	else { return -1; }

			default:
				return -1;
		}
	}


	/// <summary>
	/// データ設定
	/// </summary>
	/// <param name="type">ユーザーか、フロントか、スキルか</param>
	/// <param name="lv_old">元々のレベル</param>
	/// <param name="exp_old">現在の経験値</param>
	public virtual void SetData( TypeExp type, int lv_old, int exp_old )
	{
		// With lv_new equal to lv_old and exp_old set to -1, the 0 <= exp_old test fails, so the
		// static, non-animated branch runs.
		SetData( type, lv_old, lv_old, -1, exp_old, false );
	}

	public virtual void SetData( TypeExp type, int lv_old, int lv_new, int exp_old, int exp_new, bool max = false )
	{
		Debug.Log( "-------------------------------------------------- ExpGageManager.SetData(type : " + type + " / lv_old : " + lv_old + " / lv_new : " + lv_new + " / exp_old : " + exp_old + " / exp_new : " + exp_new + ")" );


		// 今回と次回の必要経験値を取得
		need_exp_now = GetExp( type, lv_new );
		// The new level's threshold and the next one bound the final ratio.
		need_exp_next = GetExp( type, lv_new + 1 );

		Debug.Log("***** exp need now lv" + need_exp_now + " -> exp need next lv " + ( need_exp_next ) );


		// もし経験値が増えているなら
		if( 0 <= exp_old && exp_old < exp_new )
		{
		    // のびるゲージ算出
		    {
		        // 何レベルアップするかをセット
		        m_numUpLV = lv_new - lv_old;
		        Debug.Log("num lv up : " + m_numUpLV );

		        // ゲージの長さを求める( 割合 (0.0 ~ 1.0) )
		        if (need_exp_next != -1 )
		        {
		            if (max)
		            {
		                m_gageExpEnd = 1.0f;
		            }
		            else
		            {
		                // Example: thresholds 100 and 200 with exp_new 150 give 0.5.
		                m_gageExpEnd = (float)(exp_new - need_exp_now) / (float)(need_exp_next - need_exp_now);
		            }
		        }
		        else
		        {
		            //超える場合は1にする
		            Debug.Log("for lv max");
		            // No next-level record means the gauge ends full.
		            m_gageExpEnd = 1.0f;
		        }


		        // 伸びるゲージの割合
		        if (need_exp_now != -1)
		        {
		            // The start ratio uses the old level's thresholds, e.g. 50 and 100 with
		            // exp_old 75 give 0.5. It is computed only when the new level has a record.
		            need_exp_now = GetExp(type, lv_old);
		            need_exp_next = GetExp(type, lv_old + 1);
		            m_gageExpStart = (float)(exp_old - need_exp_now) / (float)(need_exp_next - need_exp_now);
		        }
		        else
		        {
		            m_gageExpStart = 0.0f;
		        }


		        // アニメの番号
		        m_stepGageAnime = 0;
		    }
		}
		// 増えていないなら
		else
		{
		    // 何レベルアップもしない
		    m_numUpLV = 0;

		    // ゲージの長さを求める( 割合 (0.0 ~ 1.0) )
            if (need_exp_next != -1)
            {
                // With max set the gauge is shown full regardless of experience.
                if (max == true)
                {
                    m_gageExpEnd = 1.0f;
                }
                else
                {
                    m_gageExpEnd = (float)(exp_new - need_exp_now) / (float)(need_exp_next - need_exp_now);
                }
            }
            else if (need_exp_now != -1)
            {
                // Found level with no next level shows full; neither found shows empty.
                m_gageExpEnd = 1.0f;
            }
            else
            {
                m_gageExpEnd = 0.0f;
            }

	        // Start equals end, so nothing grows, and m_stepGageAnime is not armed in this branch.
	        m_gageExpStart = m_gageExpEnd;
		}


		Debug.Log( "***** gage start " + m_gageExpStart + " -> end " + m_gageExpEnd );


		// Lvを表示
		if( m_NumLv != null ) m_NumLv.Value = lv_old;
		// The label starts at the old level and OnLevelUp raises it once per level-up.
		m_ImgGageExp.fillAmount = m_gageExpStart;
	}

	protected virtual void LvUpImage_OnUpdateStart()
	{
		// Animatorが付いていないなら(別途でアニメ直接指定してる場合はこっちでの処理不要)
		if( m_ImgLvUp.GetComponent<Animator>() == null )
		{
			// 初期位置取得
			m_posMoveLvUp = m_ImgLvUp.transform.localPosition;
			// Captures the resting y each time so the image returns to the same place at the end.
			m_posMoveLvUp_y = m_posMoveLvUp.y;


			// Lvアップの文字を動かす
			m_posMoveLvUp.y = m_posMoveLvUp_y - m_moveLvUp;
			m_ImgLvUp.transform.localPosition = m_posMoveLvUp;


			//Lvアップの文字を表示してく
			m_addAlpha = 0.1f;
		}


		//LvUpの文字を非透過にする
		m_ImgLvUp.color = Color.white;

		//点滅させるために一度OFFにしてからONにする(初期化)
		m_ImgLvUp.gameObject.SetActive( false );
		// Toggling off and on re-runs whatever the object does on enable, restarting any Animator
		// it carries.
		m_ImgLvUp.gameObject.SetActive( true );
	}
	protected virtual void LvUpImage_OnUpdate()
	{
		// Animatorが付いていないなら(別途でアニメ直接指定してる場合はこっちでの処理不要)
		if( m_ImgLvUp.GetComponent<Animator>() == null )
		{
			// 透明度の変化
			m_colorLvUp = m_ImgLvUp.color;


			// 文字を動かす
			m_posMoveLvUp.y = m_posMoveLvUp_y - m_moveLvUp;
			// Resting y minus the remaining offset, so the image rises to rest as m_moveLvUp falls
			// to 0.
			m_ImgLvUp.transform.localPosition = m_posMoveLvUp;


			// LvUpの文字を表示してく
			m_ImgLvUp.color = new Color( 1, 1, 1, m_colorLvUp.a + m_addAlpha );
		}
	}
	protected virtual void LvUpImage_OnUpdateEnd()
	{
		// Animatorが付いていないなら(別途でアニメ直接指定してる場合はこっちでの処理不要)
		if( m_ImgLvUp.GetComponent<Animator>() == null )
		{
			//LvUpの文字を透過させる
			m_ImgLvUp.color = new Color( 1, 1, 1, 0.0f );

			// Lvアップの文字を動かす
			m_posMoveLvUp.y = m_posMoveLvUp_y;
			// Restores the resting y captured in LvUpImage_OnUpdateStart.
			m_ImgLvUp.transform.localPosition = m_posMoveLvUp;
		}


		//LvUpの文字を非表示にする
		m_ImgLvUp.gameObject.SetActive( false );

		//LvUpの文字を透明にする
		Helper.SetAlpha( m_ImgLvUp, 0.0f );
	}


	/// <summary>
	/// Lvを上げる
	/// </summary>
	protected virtual void OnLevelUp()
	{
		// Changes only the shown number; no level data is written.
		if( m_NumLv != null )	m_NumLv.Value++;
	}


	public void SetfillAmount( int lv, float f )
	{
		// Writes to a child Text named "lv" found through Helper.FindChild instead of m_NumLv, and
		// sets the fill at once with no animation.
		Helper.FindChild<Text>( this, "lv" ).text = lv.ToString();
		m_ImgGageExp.fillAmount = f;
	}
}
