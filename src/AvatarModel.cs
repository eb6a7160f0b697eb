/*
 * Defines the serialized motion key, whose clip name is the two enum values as integers joined by
 * an underscore, plus plain data classes for a character model.
 */
using UnityEngine;

[System.Serializable]
public struct MotionTrack
{
    public MotionType Mtype;
    public MotionStyle Mstyle;

    public string ClipName()
    {
        return ((int)Mtype).ToString() + "_" + ((int)Mstyle).ToString();
    }

    /// <summary>
    /// Reverses ClipName, e.g. "3_1" sets Mtype 3 and Mstyle 1; the name needs two numeric parts or
    /// int.Parse throws.
    /// </summary>
    public void ConvertFromClip(string clipName)
    {
        string[] statesplit = clipName.Split('_');

        if (statesplit == null) { return; }

        Mtype = (MotionType)int.Parse(statesplit[0]);
        Mstyle = (MotionStyle)int.Parse(statesplit[1]);
    }

    public bool Equals(MotionTrack target)
    {
        return target.Mtype == this.Mtype && target.Mstyle == this.Mstyle;
    }

    public bool IsSameClip(string clipName)
    {
        return ClipName().Equals(clipName);
    }
}


public class AvatarModel
{
    public CharacterData data;
}
public class CharacterData
{
    public int id;
    public int type;
    public string name;
    public int attackTime;
    public bool evolve;
    public bool flip;
}
