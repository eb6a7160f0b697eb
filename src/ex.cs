/*
 * Finds a named child of a Transform and returns its component of type T, or null if the child is
 * missing.
 */
using UnityEngine;

public static class ex
{
    public static T FindChild<T>(this Transform t, string childName) where T : Component
    {
        var ct = t.FindChild(childName);
        if (ct == null)
        {
            return null;
        }
        
        return ct.GetComponent<T>();
    }
}
