/*
 * Keeps one component of type T alive across scene loads. The instance getter creates a GameObject
 * named after T on first read. Awake lets the first copy claim the shared static, and any later
 * copy destroys its own GameObject.
 */
using UnityEngine;

/// <summary>
/// シーンをまたいで1つだけ存在するMonoBehaviour
/// 最初にinstanceを読んだ時に、Tの名前のGameObjectを作ってTを付ける
/// </summary>
public class StaticMonoBehaviour<T> : MonoBehaviour where T : StaticMonoBehaviour<T>
{
	private static T s_Instance;

	/// <summary>
	/// インスタンス（無ければ作る）
	/// </summary>
	public static T instance
	{
		get
		{
			if( s_Instance == null )
			{
				GameObject go = new GameObject( typeof( T ).Name );
				s_Instance = go.AddComponent<T>();
			}
			return s_Instance;
		}
	}

	/// <summary>
	/// 作らずに、インスタンスが既にあるかどうか
	/// </summary>
	public static bool isInstantiated
	{
		get { return s_Instance != null; }
	}

	/// <summary>
	/// 自分がインスタンスになればtrue、既に別のインスタンスがあれば自分を破棄してfalse
	/// </summary>
	protected virtual bool Awake()
	{
		// s_Instance can still be null here when the getter's AddComponent runs Awake; the getter
		// then stores the same component.
		if( s_Instance != null && s_Instance != this )
		{
			Destroy( gameObject );
			return false;
		}

		s_Instance = (T)this;
		DontDestroyOnLoad( gameObject );
		return true;
	}

	protected virtual void Start()
	{
	}
}
