/*
 * Builds arrays of objects from comma-separated text by reflection. ParseFromCSVFile loads a text
 * asset from Resources and passes its text to ParseFromCSVFileInMemory. That method takes the
 * first line as column names and turns each later line into a name-to-cell dictionary through
 * ParseCSVLine. ParseFromObject then creates the target with its parameterless constructor and
 * fills public instance properties whose names match the keys, ignoring case. Scalar cells are
 * converted with MasterData.Utility.TryParse, and nested lists and dictionaries are handled
 * recursively. Fields are split on every comma with no quoting, so no cell can contain a comma.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class MasterTableUtil {
    public static T[] ParseFromCSVFile<T>(string filePath) where T : new() {
        // filePath is a Resources path. If nothing is found there, the cast yields null and
        // reading .text throws NullReferenceException.
        return ParseFromCSVFileInMemory<T>(((TextAsset)Resources.Load(filePath, typeof(TextAsset))).text);
    }

    public static T[] ParseFromCSVFileInMemory<T>(string text) where T : new() {
        // Trimming and dropping every \r lets CRLF text parse, and the added \n makes the last
        // split element empty, which ParseCSVLine skips. "id,name\r\n1,Ann" gives the lines
        // "id,name", "1,Ann" and "", so one row.
        text = text.Trim().Replace("\r", string.Empty) + "\n";

        var lines = text.Split('\n').ToList();

        // Header cells are not trimmed, so "id, name" yields the key " name". Empty text leaves
        // one empty header and no rows, giving an empty array.
        var keys = lines[0].Split(',');
        lines.RemoveAt(0);

        var objList = new List<T>();
        foreach (var line in lines) {
            ParseCSVLine(objList, line, keys);
        }

        return objList.ToArray();
    }

    private static void ParseCSVLine<T>(List<T> table, string line, string[] keys) where T : new() {
        var items = line.Split(',');

        // A line with no comma, including a blank one, splits into one item and is dropped. This
        // also drops every row of a one-column table.
        if (items.Length == 1) {
            return;
        }

        // Rows whose cell count differs from the header's, such as one holding an extra comma, are
        // warned about and left out.
        if (items.Length != keys.Length) {
            Debug.LogWarning(String.Format("can't load: {0}", line));
            return;
        }

        var dict = new Dictionary<string, string>();
        for (int i = 0, l = keys.Length; i < l; i++) {
            // A header that names the same column twice makes Dictionary.Add throw
            // ArgumentException on the first data row.
            dict.Add(keys[i], items[i]);
        }

        table.Add(ParseFromObject<T>(dict));
    }

    public static T ParseFromObject<T>(object obj) {
        return (T)ParseFromObject(obj, typeof(T));
    }

    /// <summary>
    /// Dispatches on the source: string, list, dictionary, or any other scalar. destinationType
    /// must be a value type or have a parameterless constructor, because an instance is created
    /// before the dispatch.
    /// </summary>
    public static object ParseFromObject(object sourceObject, Type destinationType) {
        var genericArgs = destinationType.GetGenericArguments();

        // A string wanted as a string returns at once, before CreateInstance, since string has no
        // parameterless constructor.
        if (sourceObject is string && destinationType == typeof(string)) {
            return sourceObject;
        }

        var destinationObj = Activator.CreateInstance(destinationType);
        string sourceString;
        IList sourceList;
        IDictionary sourceDict;
        if ((sourceString = sourceObject as string) != null) {
            // A string source replaces the freshly constructed destinationObj with sourceString.
            string destinationStr = destinationObj.ToString();
            if (destinationStr == null) {
                Debug.LogError("string???");
            } else {

                destinationObj = sourceString;
            }
        } else if ((sourceList = sourceObject as IList) != null) {
            var destinationList = destinationObj as IList;
            if (destinationList == null) {
                Debug.LogError("List??");
            } else {
                // The element type is the destination's first generic argument, so destinationType
                // must be a generic list such as List<SkillMaster>. Each item is converted
                // recursively.
                var arrayContentType = genericArgs[0];
                foreach (var item in sourceList) {
                    destinationList.Add(ParseFromObject(item, arrayContentType));
                }
            }
        } else if ((sourceDict = sourceObject as IDictionary) != null) {
            var destinationDict = destinationObj as IDictionary;
            // Each key names a property of destinationType, matched ignoring case, so "Max_Level"
            // finds max_level. Keys must be strings because of the casts below.
            foreach (var sourceKey in sourceDict.Keys) {
                var sourceValue = sourceDict[sourceKey];

                var property = destinationType.GetProperty((string)sourceKey, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);

                // Null values are skipped, so the property keeps whatever the constructor gave it.
                if (sourceValue == null) {
                    continue;
                }

                IList list;
                IDictionary dictionary;
                if ((list = sourceValue as IList) != null) {
                    Type contentType;
                    // With no matching property, a dictionary destination receives the converted
                    // list under the same key, typed by its second generic argument. Any other
                    // destination logs the key and moves on.
                    if (property == null)
                    {
                        if (destinationDict == null)
                        {
                            LogError(ERROR.PROPERTY_NOT_FOUND, destinationType, null, (string)sourceKey);
                            continue;
                        }
                        contentType = genericArgs[1];
                    }
                    else if (property.PropertyType == typeof(IList) || property.PropertyType == typeof(object))
                    {
                        // 生のListが指定された場合は、変換しない
                        property.SetValue(destinationObj, sourceValue, null);
                        continue;
                    }
                    else
                    {
                        // Otherwise the property's own type, such as List<int>, is the conversion
                        // target.
                        contentType = property.PropertyType;
                    }
                    var converted = ParseFromObject(list, contentType);

                    if (converted != null)
                    {
                        if (destinationDict != null)
                        {
                            destinationDict.Add(sourceKey, converted);
                        }
                        else
                        {
                            property.SetValue(destinationObj, converted, null);
                        }
                    }
                    else
                    {
                        LogError(ERROR.PROPERTY_NOT_FOUND, destinationType, null, (string)sourceKey);
                    }
                } else if ((dictionary = sourceValue as IDictionary) != null) {
                    // Nested dictionaries follow the same three-way choice as lists: add to a
                    // dictionary destination, keep the raw value for an IDictionary or object
                    // property, or convert to the property's type.
                    Type contentType;

                    if (property == null)
                    {
                        if (destinationDict == null)
                        {
                            LogError(ERROR.PROPERTY_NOT_FOUND, destinationType, null, (string)sourceKey);
                            continue;
                        }
                        contentType = genericArgs[1];
                    }
                    else if (property.PropertyType == typeof(IDictionary) || property.PropertyType == typeof(object))
                    {
                        //生のDictが指定された場合は変換しない
                        property.SetValue(destinationObj, sourceValue, null);
                        continue;
                    }
                    else
                    {
                        contentType = property.PropertyType;
                    }
                    var converted = ParseFromObject(dictionary, contentType);
                    if (converted != null)
                    {
                        if (destinationDict != null)
                        {
                            destinationDict.Add(sourceKey, converted);
                        }
                        else
                        {
                            property.SetValue(destinationObj, converted, null);
                        }
                    }
                    else
                    {
                        LogError(ERROR.PROPERTY_NOT_FOUND, destinationType, null, (string)sourceKey);
                    }
                } else if (property != null) {
                    object converted;
                    // On a failed parse, such as "abc" for an int property, the property keeps its
                    // default and nothing is logged.
                    if (MasterData.Utility.TryParse(sourceValue, property.PropertyType, out converted)) {
                        property.SetValue(destinationObj, converted, null);
                    }
                } else {
                    // A scalar with no matching property is reported even when the destination is
                    // a dictionary, so dictionaries only receive nested list or dictionary values.
                    LogError(ERROR.PROPERTY_NOT_FOUND, destinationType, null, (string)sourceKey);
                }
            }
        } else {
            // Any other source, such as a boxed number, converts directly. On failure TryParse has
            // already set destinationObj to null, so null is returned after the log.
            if (!MasterData.Utility.TryParse(sourceObject, destinationType, out destinationObj)){
                Debug.LogError("変換できない");
            }
        }

        return destinationObj;
    }

    /// <summary>
    /// Error kinds that LogError can describe.
    /// </summary>
    enum ERROR {
        PROPERTY_NOT_FOUND,
        CANNOT_CONVERT,
        TYPE_NULL
    }

    /// <summary>
    /// Formats a message for the given kind. PROPERTY_NOT_FOUND with type
    /// MasterData.CharacterMaster and key "foo" gives Property not found!:
    /// "MasterData.CharacterMaster.foo". An unknown kind returns without building text.
    /// </summary>
    private static void LogError(ERROR error, Type source, Type destination, string key) {
        string errorText;
        switch (error) {
            case ERROR.TYPE_NULL:
                errorText = "Null type!: " + "\"" + key + "\"";
                break;
            case ERROR.PROPERTY_NOT_FOUND:
                errorText = "Property not found!: " + "\"" + source.ToString() + "." + key + "\"";
                break;
            case ERROR.CANNOT_CONVERT:
                errorText = "Type mismatch!: " + "\"" + key + "\": Can't convert " + "\"" + source.ToString() + "\" to " + "\"" + destination.ToString() + "\"";
                break;
            default:
                return;
        }
    }
}
