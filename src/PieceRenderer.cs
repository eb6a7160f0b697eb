using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Piece renderer.
/// 역할: 피스(타입) 연출을 담당.
/// </summary>

public class PieceRenderer : MonoBehaviour {

	/// <summary>
	/// 스프라이트 표시 절반 비율.
	/// </summary>
	private const float HALF_RATE = 0.5f;

	/// <summary>
	/// 애니메이터.
	/// </summary>
	[SerializeField]
	private Animator m_Animator;

	// <summary>
	/// 스프라이트 렌더러.
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_Renderer;

	/// <summary>
	/// 피스 깜빡임 애니메이터.
	/// </summary>
	[SerializeField]
	private Animator	m_PieceBlink;

	/// <summary>
	/// 스킬 효과.
	/// </summary>
	[SerializeField]
	private GameObject m_SkillFx;

	/// <summary>
	/// 기믹 애니메이트.
	/// </summary>
	[SerializeField]
	private Animator m_GimicAnimator;

	/// <summary>
	/// 기믹 스프라이트.
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_GimicRenderer;

	/// <summary>
	/// 상자 게이지 채우기.
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_GaugeFill;

	/// <summary>
	/// 상자 게이지 오브젝트.
	/// </summary>
	[SerializeField]
	private GameObject m_ChestGauge;

	/// <summary>
	/// 상자 피격 오브젝트.
	/// </summary>
	[SerializeField]
	private GameObject m_ChestDamage;

	/// <summary>
	/// 상자 덮개 텍스쳐.
	/// </summary>
	[SerializeField]
	private Sprite[] m_GaugeFrontCover;

	/// <summary>
	/// 상자 덮개 스프라이트 렌더러.
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_GaugeFrontRenderer;

	/// <summary>
	/// 이동 애니메이션.
	/// </summary>
	IEnumerator m_PlayingMoveAnimation;

	/// <summary>
	/// 상자 피스 재질.
	/// </summary>
	Material m_ChestGaugeFillMaterial;

	/// <summary>
	/// 레이어 인덱스.
	/// </summary>
	public int sortingOrder {
		get {
			return m_Renderer.sortingOrder;
		}
		set {
			m_Renderer.sortingOrder = value;
			// The gimic sprite is drawn one order above the piece so the obstacle overlay always
			// stays on top.
			m_GimicRenderer.sortingOrder = value + 1;
		}
	}

    /// <summary>
    /// 피스 연출.
    /// </summary>
    /// <param name="state">상태.</param>
    public void SetupAnimation( int state ) {
        // PlayMoveAnimation turns the animator off so it cannot overwrite transform changes; it
        // has to be turned back on here before a state is set.
        m_Animator.enabled = true;
       m_Animator.SetInteger( "state", state );
    }

    /// <summary>
    /// 이동 애니메이션 중지.
    /// </summary>
    public void StopMoveAnimation() {
        if ( m_PlayingMoveAnimation != null ) {
            StopCoroutine( m_PlayingMoveAnimation );
        }
    }

    /// <summary>
    /// 이동 애니메이션.
    /// </summary>
    /// <param name="targetPiece">타겟 피스.</param>
    /// <param name="animationLength">이동하는 속도.</param>
    /// <param name="cb">끝날 때 콜백.</param>
    public void PlayMoveAnimation( Piece targetPiece, float animationLength, float targetScale, Action cb ) {

        m_Animator.enabled = false;

        if ( m_PlayingMoveAnimation != null ) {
            StopCoroutine( m_PlayingMoveAnimation );
        }

        // 커지고 작아지도록.
        var scaleDiffer = ( targetScale - 1f );
        // The per-second scale step reaches the full difference by the halfway point; for length
        // 0.4 and target 1.2 the step is 0.2 / 0.2 = 1 per second. A length of zero divides by
        // zero here.
        var scaleLoop = scaleDiffer / ( animationLength * HALF_RATE );

        m_AddingScale = new Vector3( scaleLoop, scaleLoop, scaleLoop );

        m_PlayingMoveAnimation = MoveAnimation( targetPiece, animationLength, cb );
        StartCoroutine( m_PlayingMoveAnimation );
    }

    /// <summary>
    /// 크기가 추가되는 양.
    /// </summary>
    Vector3 m_AddingScale;

    /// <summary>
    /// 이동 애니메이션.
    /// </summary>
    /// <param name="targetPiece">타겟 피스.</param>
    /// <param name="animationLength">이동하는데 시간.</param>
    /// <param name="cb">끝날 때 콜백.</param>
    /// <returns>The animation.</returns>
    IEnumerator MoveAnimation( Piece targetPiece, float animationLength, Action cb ) {

        var elapsedTime = 0f;

        var startPosition = gameObject.transform.localPosition;
        var scale = Vector3.one;

        // Each frame grows the scale before halfway and shrinks it after, so the piece swells
        // toward targetScale and settles back near one.
        while ( elapsedTime <= animationLength ) {
            if ( targetPiece == null ) {
                break;
            }

            // The target offset is taken again every frame, so the piece follows a target that is
            // itself still moving.
            var targetPosition = targetPiece.transform.localPosition - ( transform.parent.localPosition + startPosition );
            var rate           = elapsedTime / animationLength;

            // Scale steps use Time.deltaTime, so the peak depends on frame timing; ClampScale
            // keeps it within the Piece limits.
            if ( rate > HALF_RATE ) {
                scale -= ( m_AddingScale * Time.deltaTime );
            } else {
                scale += ( m_AddingScale * Time.deltaTime );
            }

            var nextPosition = startPosition + ( targetPosition * rate );
                 gameObject.transform.localPosition = nextPosition;

            scale = Piece.ClampScale( scale );

            gameObject.transform.localScale = scale;

            // elapsedTime grows only after the yield, so the first frame draws at rate zero, at
            // the start position.
            yield return null;
            elapsedTime += Time.deltaTime;
        }

        // A vanished target leaves the piece wherever it stopped, at its current scale, while the
        // callback still runs.
        if ( targetPiece != null ) {
            // The final snap drops startPosition, which differs from the in-loop offset unless the
            // start position was zero.
            var targetPosition = targetPiece.transform.localPosition - transform.parent.localPosition;
            gameObject.transform.localPosition = targetPosition;
            gameObject.transform.localScale    = Vector3.one;
        }

        // The field is cleared before the callback, so a callback that starts a new move does not
        // have its coroutine stopped by a stale reference.
        m_PlayingMoveAnimation = null;

        if ( cb != null ) {
            cb ();
        }
    }

    /// <summary>
    /// 피스 색 변경.
    /// </summary>
    public void ChangeColor( Color color ) {
        m_Renderer.color = color;
    }

    /// <summary>
    /// 피스 스프라이트.
    /// </summary>
    public Sprite PieceSprite {
        get {
            return m_Renderer.sprite;
        }
        set {
            m_Renderer.sprite = value;
        }
    }

    /// <summary>
    /// 기믹 애니메이트.
    /// </summary>
    public void AnimateGimic( PIECE_TYPE type, PIECE_CATEGORY category ) {
        var gimic = ( int ) category;
        m_GimicAnimator.SetInteger( "type", ( int ) type );
        // Setting category to zero first and the real value after a short delay makes the animator
        // see a change, even when the category matches the one it had.
        m_GimicAnimator.SetInteger( "category", 0 );

        StaticMonoBehaviour<AutoTimer>.instance.AddDelay(
            0.01f,
            () => {
                // The delayed callback may run after this object is destroyed, so the animator is
                // checked first.
                if ( m_GimicAnimator != null ) {
                    m_GimicAnimator.SetInteger( "category", gimic );
                }
            } );
    }

    /// <summary>
    /// 기믹 연출.
    /// </summary>
    public void AnimateGimicDestroy( PIECE_CATEGORY category ) {
        var gimic = ( int ) category;
        // Trigger names follow "destroy_" plus the category number, so the animator needs a
        // trigger for each category that can be destroyed.
        m_GimicAnimator.SetTrigger( "destroy_" + gimic );
    }

    /// <summary>
    /// 피스 렌더러 토글.
    /// </summary>
    public void ToogleRenderer( bool flag ) {
        m_Renderer.enabled      = flag;
        m_GimicRenderer.enabled = flag;
    }

    /// <summary>
    /// 피스 강화 효과.
    /// </summary>
    /// <param name="type">타입.</param>
    public void SetupPieceEnhanceVisual( PIECE_TYPE type ) {
        int value = ( int ) type;
        var trigger = "piece_" + value;
        m_PieceBlink.SetTrigger( trigger );
    }

    /// <summary>
    /// 스킬 연출.
    /// </summary>
    public void SkillFx( Action cb ) {
        StartCoroutine( PlaySkillFx( cb ) );
    }

    /// <summary>
    /// 스킬 연출 재생.
    /// </summary>
    IEnumerator PlaySkillFx( Action cb ) {
        m_SkillFx.SetActive( true );
        yield return new WaitForSeconds( 1f );
        m_SkillFx.SetActive( false );

        if ( cb != null ) {
            cb ();
        }
    }

    /// <summary>
    /// 보석 상자의 체력 감소.
    /// </summary>
    /// <param name="rate">체력 비율.</param>
    public void ChestLifeDown( float rate ) {

        // 0% 상태면 저장해둔 재질 클래스 다시 적용.
        if ( m_ChestGaugeFillMaterial == null ) {
            ResetChestLifeMaterial ();
        }

        SetupAnimation ( 7 );

        // 타격 지시.
        m_ChestDamage.SetActive ( false );
        m_ChestDamage.SetActive ( true );

        // The "_Fill" value goes up by rate on every hit, so after hp hits of 1/hp it reaches one.
        var amount = m_ChestGaugeFillMaterial.GetFloat ( "_Fill" );
        amount += rate;
        m_ChestGaugeFillMaterial.SetFloat ( "_Fill", amount );
        StaticMonoBehaviour<AutoTimer>.instance.AddDelay( 0.01f, () => {
            SetupAnimation ( 0 );
        });
    }

    /// <summary>
    /// 보석 상자 게이지 표시 변경.
    /// </summary>
    /// <param name="flag">값</param>
    public void SwitchChestGauge( bool flag ) {
        if ( m_ChestGauge.activeSelf != flag ) {
            m_ChestGauge.SetActive( flag );
        }
    }

    /// <summary>
    /// 보석 상자 게이지 재질 리셋. (0% 되었을 때와 처음 소환.)
    /// </summary>
    public void ResetChestLifeMaterial() {
        // A copy of the material is made so each chest fills its own gauge, not the shared
        // material.
        m_ChestGaugeFillMaterial = new Material ( m_GaugeFill.material );
        m_GaugeFill.material = m_ChestGaugeFillMaterial;
        m_ChestGaugeFillMaterial.SetFloat ( "_Fill", 0f );
    }

    /// <summary>
    /// 보석 상자 덮개 색 변경.
    /// </summary>
    /// <param name="type">인덱스.</param>
    public void SetChestGaugeCover( int type ) {

        if ( m_GaugeFrontCover == null ) {
            return;
        }
        if ( m_GaugeFrontCover.Length <= 0 ) {
            return;
        }

        // Cover indices start at one; zero or a value past the array leaves the current cover
        // unchanged.
        var lifeType = type - 1;
        if ( lifeType < 0 ) {
            return;
        }
        if ( lifeType >= m_GaugeFrontCover.Length ) {
            return;
        }
            
        m_GaugeFrontRenderer.sprite = m_GaugeFrontCover[ lifeType ]; 
    }
	
}
