/*
 * Holds tunable timing values for falling and moving pieces, plus a debug flag, through a single
 * lazily found instance.
 */
using UnityEngine;

/// <summary>
/// インスペクタで調整する値
/// シーンに無い場合は、Resources/Prefabs/InspectorValues のPrefabを読み込む
/// </summary>
public class InspectorValues : MonoBehaviour {
	private static InspectorValues instance;
	/// <summary>
	/// The first access searches loaded objects. If none is found, it loads the prefab from
	/// Resources, which uses the asset itself rather than a scene instance. The result is cached
	/// and may stay null if neither lookup succeeds.
	/// </summary>
	public static InspectorValues Instance
	{
		get
		{
			if (instance == null) {
				instance = FindObjectOfType<InspectorValues> ();
				if(instance == null) {
					instance = Resources.Load<InspectorValues>("Prefabs/InspectorValues");
				}
			}
			return instance;
		}
	}

	[Tooltip("駒の落下speed")]
	public float Piece_DROP_SPEED = 2.5f;

	[Tooltip("使わないで下さい!")]
	public float Piece_DROP_TIME = 0.25f;

	[Tooltip("手て操作しているの時、コマの移動時間")]
	public float Piece_MOVE_TIME = 0.15f;

	[Tooltip("駒順番に変えるように、待つDelay時間")]
	public float Piece_DELAY_TIME = 0.05f;

	[Tooltip("使わないで下さい!")]
	public float Piece_FADE_TIME = 0.25f;

	[Tooltip("使わないで下さい!")]
	public float Piece_CHECK_OFFSET = 0.15f;

	[Tooltip("使わないで下さい!")]
	public float Piece_MOVE_DIST = 1f;

	[Tooltip("自動シャッフル検出時間")]
	public float CheckAutoShuffle_Time = 2f;

	[Tooltip("デバッグ用 - コンボ発生中の、スコアにボーナスがかかるの計算式表示する。")]
	public bool IsShowPieceComboScorePlusDetail;
}
