using UnityEngine;

/// <summary>
/// モーションごとの点滅設定。MBDuration 秒の間、MBDelay 秒おきに MBColor と白を切り替える
/// </summary>
[System.Serializable]
public struct MotionBlinkParam
{
	public MotionType MType;
	public Color MBColor;
	public float MBDuration;
	public float MBDelay;
}
