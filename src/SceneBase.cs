/*
 * Start launches the subclass's m_SceneStart coroutine. LateUpdate tells UIManager once that the
 * scene can be shown, either when m_State is READY or when MaxTrasitionWaitTime has passed.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// シーンのルートクラスの基底
/// 派生クラスはAwakeでm_SceneStartに開始処理を入れ、準備ができたらm_StateをREADYにする
/// </summary>
public class SceneBase : MonoBehaviour
{
	public enum SCENE_STATE
	{
		LOADING,
		READY
	}

	/// <summary>
	/// シーンの状態
	/// </summary>
	protected SCENE_STATE m_State = SCENE_STATE.LOADING;

	/// <summary>
	/// シーン開始時に実行するコルーチン
	/// </summary>
	protected IEnumerator m_SceneStart;

	/// <summary>
	/// シーン切り替えの演出がREADYを待つ最長の秒数（0なら無制限）
	/// </summary>
	protected float MaxTrasitionWaitTime = 0f;

	private bool m_IsNotified = false;

	private float m_StartTime;

	private void Start()
	{
		m_StartTime = Time.time;
		if( m_SceneStart != null )
		{
			StartCoroutine( m_SceneStart );
		}
	}

	/// <summary>
	/// 準備ができたらシーン切り替えの演出を終わらせる
	/// </summary>
	private void LateUpdate()
	{
		// Example: with a limit of 5, a scene still LOADING is released 5 seconds after Start;
		// with a limit of 0 it waits for READY.
		bool timeOver = MaxTrasitionWaitTime > 0f && Time.time - m_StartTime >= MaxTrasitionWaitTime;
		if( m_IsNotified || ( m_State != SCENE_STATE.READY && !timeOver ) )
		{
			return;
		}
		m_IsNotified = true;
		UIManager.OnNewScene();
	}
}
