/*
 * Increments a click counter each time OnClick is invoked.
 */
using UnityEngine;

public class PuzzleTestButton : MonoBehaviour
{
    private int count;
    private int maxCount = 5;

    public void OnClick()
    {
        count++;
    }
}
