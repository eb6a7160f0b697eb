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

	private bool m_IsNotified = false;

	private void Start()
	{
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
		if( m_IsNotified || m_State != SCENE_STATE.READY )
		{
			return;
		}
		m_IsNotified = true;
		UIManager.OnNewScene();
	}
}
