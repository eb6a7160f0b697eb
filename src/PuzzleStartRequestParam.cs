/*
 * Puzzle start request; Pack always sends the int fields difficulty and unique_game_id, while the
 * string game_id is left out when null.
 */
using UnityEngine;

public class PuzzleStartRequestParam : RequestPack
{
    public string game_id
    {
        get;
        set;
    }

    public int difficulty
    {
        get;
        set;
    }

    public int unique_game_id
    {
        get;
        set;
    }

    public void Dump()
    {
        Debug.Log( game_id + " : " + difficulty + " : " + unique_game_id );
    }
}
