/*
 * Puzzle continue request; Pack always sends continue_count and sends timestamp only when it is
 * not null.
 */
using UnityEngine;

public class PuzzleContinueRequestParam : RequestPack
{
    public string timestamp
    {
        get;
        set;
    }

    public int continue_count
    {
        get;
        set;
    }

    public void Dump()
    {
        Debug.Log( timestamp + " : " + continue_count );
    }
}
