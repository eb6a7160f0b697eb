/*
 * Builds a new T and copies each public property of this object onto it, matching T's properties
 * by name.
 */
using UnityEngine;
using System.Reflection;

public class Cloneable
{
    public T Clone<T>() where T : new()
    {
        var newObj  = new T();
        PropertyInfo[] properties = this.GetType().GetProperties();

        foreach (PropertyInfo property in properties)
        {
            newObj.GetType().GetProperty(property.Name).SetValue(newObj, property.GetValue(this, null), null);
        }

        return newObj;

    }

}
