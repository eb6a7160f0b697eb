/*
 * Forwards a shake request and its duration to PuzzleManager's Shake.
 */
using UnityEngine;

public class CutinShaker : MonoBehaviour
{
    public void Shake(float duration)
    {
        PuzzleManager.instance.Shake(duration);
    }
}
