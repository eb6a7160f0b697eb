/*
 * Defines plain row classes whose public properties hold one record each, most with a Dump that
 * logs the values joined by " : ", plus a static Utility class. Utility's ResolveType, GetTypeName
 * and ResolveGenericArguments classify runtime values by comparing them with cached Type objects.
 * TryParse converts a value to one of those scalar types, which MasterTableUtil uses to fill
 * properties by reflection. The remaining helpers stand alone: path and directory handling, string
 * casing, reading nested Dictionary<string, object> trees, splitting comma and colon strings, enum
 * parsing, Unix time, and relative-time display text.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using MasterData;
using System.IO;
using System.Linq.Expressions;

namespace MasterData {
  /// <summary>
  /// One row of character data. When it is filled by MasterTableUtil.ParseFromObject, each column
  /// key must match one of these property names, ignoring case.
  /// </summary>
  public class CharacterMaster {
    public int id { get; set; }
    public int type { get; set; }
    public string name { get; set; }
    public string description { get; set; }
    public int rarity { get; set; }
    public int attribution { get; set; }
    public int max_level { get; set; }
    public int flip { get; set; }
    public string control_name { get; set; }
    public int skill_id { get; set; }
    public int score_bonus { get; set; }
    public int control_id { get; set; }
    public string voice_set_id { get; set; }
    public int event_id { get; set; }
    public int effect_id { get; set; }
    /// <summary>
    /// Dump builds its text by plain concatenation, so a null string property shows as empty text
    /// between two separators.
    /// </summary>
    public void Dump()
    {
      Debug.Log( this.id + " : " + this.type + " : " + this.name + " : " + this.description + " : " + this.rarity + " : " + this.attribution + " : " + this.max_level + " : " + this.flip + " : " + this.control_name + " : " + this.skill_id + " : " + this.score_bonus + " : " + this.control_id + " : " + this.event_id + " : " + this.effect_id );
    } 
  }

  /// <summary>
  /// Enemy rows hold only int and string columns, so when filled through Utility.TryParse every
  /// cell takes the int or the string branch.
  /// </summary>
  public class EnemyMaster {
    public int id { get; set; }
    public string name { get; set; }
    public int type { get; set; }
    public int hp { get; set; }
    public int coin { get; set; }
    public string file_name { get; set; }
    public int control_id { get; set; }
    public void Dump()
    {
      Debug.Log( this.id + " : " + this.name + " : " + this.type + " : " + this.hp + " : " + this.coin + " : " + this.file_name + " : " + this.control_id );
    } 
  }

  /// <summary>
  /// Pairs a level with an experience value. ExpPlayerMaster and ExpSkillMaster share this lv/exp
  /// shape, and ExpPlayerMaster adds score_bonus.
  /// </summary>
  public class ExpFrontMaster {
    public int lv { get; set; }
    public int exp { get; set; }
    public void Dump()
    {
      Debug.Log( this.lv  + " : " + this.exp ) ;
    } 


  }

  public class ExpPlayerMaster {
    public int lv { get; set; }
    public int exp { get; set; }
    public int score_bonus { get; set; }
    public void Dump()
    {
      Debug.Log( this.lv  + " : " + this.exp + " : " + this.score_bonus ) ;
    } 

  }

  public class ExpSkillMaster {
    public int lv { get; set; }
    public int exp { get; set; }
    public void Dump()
    {
      Debug.Log( this.lv  + " : " + this.exp ) ;
    } 

  }

  /// <summary>
  /// Holds single settings and has no Dump. If its bool properties are filled through
  /// Utility.TryParse, only text that Boolean.TryParse accepts works, such as "true" or "False". A
  /// cell of "1" fails and leaves the property false.
  /// </summary>
  public class GlobalDataMaster {
    public int time_recover_heart { get; set; }
    public int limit_buy_diamond { get; set; }
    public int limit_draw_search_friend { get; set; }
    public int limit_draw_follower { get; set; }
    public int asset_unload_platform { get; set; }
    public int num_view_history { get; set; }
    public string vfx_control_ids { get; set; }
    public bool IsSetDataSave {get; set; }
    public string reporter_user { get; set; }
    public bool IsSetElreLin { get; set; }
    public bool IsTapJoy { get; set; }
    public int piece_recover_time { get; set; }
  }

  public class ItemMaster {
    public int id { get; set; }
    public int type { get; set; }
    public int enabled { get; set; }
    public string name { get; set; }
    public int effect_value_1 { get; set; }
    public int limit { get; set; }
    public string description { get; set; }
    public void Dump()
    {
      Debug.Log( this.id + " : " + this.type + " : " + this.enabled + " : " + this.name + " : " + this.effect_value_1 + " : " + this.limit + " : " + this.description ) ;
    } 
  }

  /// <summary>
  /// Charge and power per level sit in six numbered property pairs, lv1 to lv6, so each level maps
  /// to its own column rather than to an array element.
  /// </summary>
  public class SkillMaster {
    public int id { get; set; }
    public int launch_conditions { get; set; }
    public int type { get; set; }
    public int category { get; set; }
    public string name { get; set; }
    public string description { get; set; }
    public int max_level { get; set; }
    public int lv1_charge { get; set; }
    public int lv2_charge { get; set; }
    public int lv3_charge { get; set; }
    public int lv4_charge { get; set; }
    public int lv5_charge { get; set; }
    public int lv6_charge { get; set; }
    public int lv1_power { get; set; }
    public int lv2_power { get; set; }
    public int lv3_power { get; set; }
    public int lv4_power { get; set; }
    public int lv5_power { get; set; }
    public int lv6_power { get; set; }
    public string power_text { get; set; }
    public string memo { get; set; }
    public void Dump()
    {
      Debug.Log( this.id + " : " + this.launch_conditions + " : " + this.type + " : " + this.category + " : " + this.name +
                             " : " + this.description + " : " + this.max_level + " : " + this.lv1_charge + " : " + this.lv2_charge + " : " + this.lv3_charge + " : " + this.lv4_charge + " : " + this.lv5_charge + " : " + this.lv6_charge + " : " + 
                             this.lv1_power + " : " + this.lv2_power + " : " + this.lv3_power + " : " + this.lv4_power + " : " + this.lv5_power + " : " + this.lv6_power + " : " + this.memo ) ;
    } 
  }

  /// <summary>
  /// Static helpers. The cached Type fields are compared by reference in ResolveType, GetTypeName
  /// and TryParse, so a type not among them is treated as unsupported there.
  /// </summary>
  public class Utility {
    /// <summary>
    /// Marker types that ResolveType returns for any dictionary or list, whatever its concrete
    /// class.
    /// </summary>
    public static readonly Type TYPE_ILIST = typeof(IList);
    public static readonly Type TYPE_IDICTIONARY = typeof(IDictionary);

    public static readonly Type TYPE_BOOL = typeof(bool);
    public static readonly Type TYPE_BYTE = typeof(byte);
    public static readonly Type TYPE_SBYTE = typeof(sbyte);
    public static readonly Type TYPE_SHORT = typeof(short);
    public static readonly Type TYPE_USHORT = typeof(ushort);
    public static readonly Type TYPE_INT = typeof(int);
    public static readonly Type TYPE_UINT = typeof(uint);
    public static readonly Type TYPE_LONG = typeof(long);
    public static readonly Type TYPE_ULONG = typeof(ulong);
    public static readonly Type TYPE_FLOAT = typeof(float);
    public static readonly Type TYPE_DOUBLE = typeof(double);
    public static readonly Type TYPE_STRING = typeof(string);
    public static readonly Type TYPE_DATETIME = typeof(DateTime);
    public static readonly Type TYPE_OBJECT = typeof(object);

    /// <summary>
    /// Produces an empty T[] by casting the sequence from Enumerable.Empty&lt;T&gt;.
    /// ResolveGenericArguments uses it as its no-result value.
    /// </summary>
    public static T[] EmptyArray<T>() {
      
      return (T[])Enumerable.Empty<T>();
    }

    /// <summary>
    /// Returns path unchanged when it has no extension. Otherwise the extension text, dot included,
    /// is removed with Replace, so "Data/item.csv" becomes "Data/item".
    /// </summary>
    public static string GetPathWithoutExtension(string path) {
      string ext = Path.GetExtension(path);
      if (string.IsNullOrEmpty(ext)) {
        return path;
      }
      return path.Replace(ext, string.Empty);
    }

    /// <summary>
    /// Removes start only when text begins with it, and end only when text ends with it, each at
    /// most once. ("[abc]", "[", "]") gives "abc", while ("a[b]c", "[", "]") comes back unchanged.
    /// A null or empty start or end skips that side.
    /// </summary>
    public static string TrimString(string text, string start, string end) {
      if (!string.IsNullOrEmpty(start)) {
        if (text.IndexOf(start) == 0) {
          text = text.Substring(start.Length);
        }
      }
      if (!string.IsNullOrEmpty(end)) {
        var lastIndex = text.LastIndexOf(end);
        if (lastIndex != -1) {
          // lastIndex plus the length of end equals text.Length only when the last match sits at
          // the very end of text.
          if (text.Length == end.Length + lastIndex) {
            text = text.Substring(0, lastIndex);
          }
        }
      }
      return text;
    }

    /// <summary>
    /// Recursively copies files and subfolders. A missing source returns without doing anything.
    /// </summary>
    public static void CopyDirectory(string sourcePath, string destinationPath, bool overwriteEnable = false) {
      if (!Directory.Exists(sourcePath)) {
        return;
      }
      // A newly created destination takes the source's attributes, and overwriteEnable is forced
      // on. That flag then passes into every subdirectory below it.
      if (!Directory.Exists(destinationPath)) {
        Directory.CreateDirectory(destinationPath);
        File.SetAttributes(destinationPath, File.GetAttributes(sourcePath));
        overwriteEnable = true;
      }

      // With overwrite on, existing files are replaced. With it off, only files absent from the
      // destination are copied, and existing ones stay as they are.
      if (overwriteEnable) {
        foreach (string file in Directory.GetFiles(sourcePath)) {
          string dest = Path.Combine(destinationPath, Path.GetFileName(file));
          File.Copy(file, dest, true);
        }
      } else {
        foreach (string file in Directory.GetFiles(sourcePath)) {
          string dest = Path.Combine(destinationPath, Path.GetFileName(file));
          if (!File.Exists(dest)) {
            File.Copy(file, dest, false);
          }
        }
      }

      // Subdirectories recurse with the same flag. A subfolder that does not exist yet turns
      // overwrite on for its own subtree.
      foreach (string directory in Directory.GetDirectories(sourcePath)) {
        string dest = Path.Combine(destinationPath, Path.GetFileName(directory));
        CopyDirectory(directory, dest, overwriteEnable);
      }
    }

    /// <summary>
    /// True for List&lt;&gt; in open or constructed form, such as List&lt;int&gt;. Arrays and other
    /// IList classes return false.
    /// </summary>
    public static bool IsListType(Type genericType) {
      if (!genericType.IsGenericType) {
        return false;
      }
      if (genericType.GetGenericTypeDefinition() == typeof(List<>)) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Same test for Dictionary&lt;,&gt;; other IDictionary classes return false.
    /// </summary>
    public static bool IsDictionaryType(Type genericType) {
      if (!genericType.IsGenericType) {
        return false;
      }
      if (genericType.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Requires the open generic definition, such as typeof(List&lt;&gt;), and exactly as many type
    /// arguments as it declares. It then closes the type and calls its parameterless constructor.
    /// (typeof(Dictionary&lt;,&gt;), {string, int}) returns an empty Dictionary&lt;string,int&gt;.
    /// </summary>
    public static object CreateGenericInstance(Type genericType, Type[] typeArguments) {
      if (!genericType.IsGenericType || genericType != genericType.GetGenericTypeDefinition()) {
        throw new ArgumentException("ジェネリック型以外は生成できません。");
      }
      if (genericType.GetGenericArguments().Length != typeArguments.Length) {
        throw new ArgumentOutOfRangeException("型パラメータの数が異なります。");
      }
      var t = CreateGenericType(genericType, typeArguments);
      return Activator.CreateInstance(t);
    }

    /// <summary>
    /// Takes the definition first, so an open or a closed generic type both work. A non-generic
    /// type makes GetGenericTypeDefinition throw.
    /// </summary>
    public static Type CreateGenericType(Type genericType, params Type[] typeArguments) {
      var type = genericType.GetGenericTypeDefinition();
      var newType = type.MakeGenericType(typeArguments);
      return newType;
    }

    /// <summary>
    /// Finds the type arguments of a generic list or dictionary, narrowing any object argument to
    /// the one type its contents share. Returns an empty array for null, for non-collections, and
    /// for collections without generic arguments such as arrays or Hashtable.
    /// </summary>
    public static Type[] ResolveGenericArguments(object inputObject) {
      var resolvedType = ResolveType(inputObject);
      if (resolvedType == null) {
        return EmptyArray<Type>();
      }
      var typeArguments = inputObject.GetType().GetGenericArguments();
      if (typeArguments.Length == 0) {
        return EmptyArray<Type>();
      }

      // A list already declared with a concrete element type is returned as is; only object-typed
      // lists are scanned.
      if (resolvedType == TYPE_ILIST) {
        if (typeArguments[0] != TYPE_OBJECT) {
          return typeArguments;
        }

        var list = inputObject as IList;
        Type contentType = null;
        // Null and object-classified items are ignored, and a second distinct type returns the
        // arguments with object left in place. {1, null, 2} yields int and {1, "a"} stays object.
        // Nested lists yield the IList marker, not their concrete type.
        foreach (var item in list) {
          var resolvedContentType = ResolveType(item);
          if (resolvedContentType == null || resolvedContentType == TYPE_OBJECT) {
            continue;
          }

          if (contentType == null) {
            contentType = resolvedContentType;
          } else {
            if (contentType != resolvedContentType) {
              return typeArguments;
            }
          }
        }
        if (contentType != null) {
          typeArguments[0] = contentType;
        }
        return typeArguments;
      } else if (resolvedType == TYPE_IDICTIONARY) {
        var dictionary = inputObject as IDictionary;

        // Keys and values are narrowed separately by the rule used for list items. A mismatch
        // clears the candidate and breaks instead of returning, so the value argument is still
        // examined after a key mismatch.
        if (typeArguments[0] == TYPE_OBJECT) {

          Type contentKeyType = null;
          foreach (var key in dictionary.Keys) {
            var resolvedContentKeyType = ResolveType(key);
            if (resolvedContentKeyType == null || resolvedContentKeyType == TYPE_OBJECT) {
              continue;
            }

            if (contentKeyType == null) {
              contentKeyType = resolvedContentKeyType;
            } else {
              if (contentKeyType != resolvedContentKeyType) {
                contentKeyType = null;
                break;
              }
            }
          }
          if (contentKeyType != null) {
            typeArguments[0] = contentKeyType;
          }
        }

        if (typeArguments[1] == TYPE_OBJECT) {
          Type contentValueType = null;
          foreach (var key in dictionary.Keys) {
            var resolvedContentValueType = ResolveType(dictionary[key]);
            if (resolvedContentValueType == null || resolvedContentValueType == TYPE_OBJECT) {
              continue;
            }

            if (contentValueType == null) {
              contentValueType = resolvedContentValueType;
            } else {
              if (contentValueType != resolvedContentValueType) {
                contentValueType = null;
                break;
              }
            }
          }
          if (contentValueType != null) {
            typeArguments[1] = contentValueType;
          }
        }

        return typeArguments;
      }
      return EmptyArray<Type>();
    }

    /// <summary>
    /// Null when the list yields no type arguments; otherwise its element type, possibly narrowed.
    /// </summary>
    public static Type ResolveListType(IList list) {
      var genericArgs = ResolveGenericArguments(list);
      if (genericArgs.Length == 0) {
        return null;
      }
      return genericArgs[0];
    }

    /// <summary>
    /// Both sides are null unless two type arguments came back, as for a Dictionary&lt;K,V&gt;.
    /// </summary>
    public static KeyValuePair<Type, Type> ResolveDictionryKeyValueType(IDictionary dictionary) {
      var typeArguments = ResolveGenericArguments(dictionary);

      if (typeArguments.Length <= 1) {
        return new KeyValuePair<Type, Type>(null, null);
      } else {
        return new KeyValuePair<Type, Type>(typeArguments[0], typeArguments[1]);
      }
    }

    /// <summary>
    /// Classifies a value as one of the cached types. Order matters: IDictionary is tested before
    /// IList, so a class implementing both counts as a dictionary, and collections are tested
    /// before scalars. Any other non-null value, such as a char, decimal or enum, falls to object;
    /// null gives null.
    /// </summary>
    public static Type ResolveType(object inputObject) {
      if (inputObject == null) {
        return null;
      }
      if (inputObject is IDictionary) {
        return TYPE_IDICTIONARY;
      }
      if (inputObject is IList) {
        return TYPE_ILIST;
      }
      if (inputObject is string) {
        return TYPE_STRING;
      }
      if (inputObject is DateTime) {
        return TYPE_DATETIME;
      }
      if (inputObject is bool) {
        return TYPE_BOOL;
      }
      if (inputObject is byte) {
        return TYPE_BYTE;
      }
      if (inputObject is sbyte) {
        return TYPE_SBYTE;
      }
      if (inputObject is short) {
        return TYPE_SHORT;
      }
      if (inputObject is ushort) {
        return TYPE_USHORT;
      }
      if (inputObject is int) {
        return TYPE_INT;
      }
      if (inputObject is uint) {
        return TYPE_UINT;
      }
      if (inputObject is long) {
        return TYPE_LONG;
      }
      if (inputObject is ulong) {
        return TYPE_ULONG;
      }
      if (inputObject is float) {
        return TYPE_FLOAT;
      }
      if (inputObject is double) {
        return TYPE_DOUBLE;
      }
      if (inputObject is object) {
        return TYPE_OBJECT;
      }
      return null;
    }

    /// <summary>
    /// Maps a cached type to its C# keyword or interface name. object, null and any other type give
    /// null.
    /// </summary>
    public static string GetTypeName(Type type) {
      if (type == TYPE_BOOL) { return "bool"; }
      if (type == TYPE_BYTE) { return "byte"; }
      if (type == TYPE_SBYTE) { return "sbyte"; }
      if (type == TYPE_SHORT) { return "short"; }
      if (type == TYPE_USHORT) { return "ushort"; }
      if (type == TYPE_INT) { return "int"; }
      if (type == TYPE_UINT) { return "uint"; }
      if (type == TYPE_LONG) { return "long"; }
      if (type == TYPE_ULONG) { return "ulong"; }
      if (type == TYPE_FLOAT) { return "float"; }
      if (type == TYPE_DOUBLE) { return "double"; }
      if (type == TYPE_DATETIME) { return "DateTime"; }
      if (type == TYPE_STRING) { return "string"; }
      // These two mappings return the names of the collection interfaces.
      if (type == TYPE_ILIST) { return "IList"; }
      if (type == TYPE_IDICTIONARY) { return "IDictionary"; }
      return null;
    }

    /// <summary>
    /// Returns null both for null input and for values that ResolveType classes as object, since
    /// GetTypeName maps neither.
    /// </summary>
    public static string ResolveTypeName(object inputObject) {
      return GetTypeName(ResolveType(inputObject));
    }

    /// <summary>
    /// Each of these two helpers rescans the whole dictionary through ResolveDictionryKeyValueType.
    /// </summary>
    public static Type ResolveDictionryKeyType(IDictionary dictionary) {
      return ResolveDictionryKeyValueType(dictionary).Key;
    }

    public static Type ResolveDictionryValueType(IDictionary dictionary) {
      return ResolveDictionryKeyValueType(dictionary).Value;
    }

    /// <summary>
    /// Converts inputObject to one of the cached scalar types. A value already of that type passes
    /// through boxed as is; anything else goes through ToString and is parsed. Returns false with
    /// outputObject null for an unsupported type or unparsable text. inputObject must not be null
    /// for a supported type, because ToString is called on it.
    /// </summary>
    public static bool TryParse(object inputObject, Type type, out object outputObject) {
      outputObject = null;

      if (type == TYPE_BOOL) {
        if (inputObject is bool) {
          outputObject = inputObject;
        } else {
          bool boolValue;
          if (Boolean.TryParse(inputObject.ToString(), out boolValue)) {

            outputObject = boolValue;
          } else {
            return false;
          }
        }
      } else if (type == TYPE_BYTE) {
        if (inputObject is byte) {
          outputObject = inputObject;
        } else {
          byte byteValue;
          if (Byte.TryParse(inputObject.ToString(), out byteValue)) {
            outputObject = byteValue;
          } else {
            return false;
          }
        }
      } else if (type == TYPE_SBYTE) {
        if (inputObject is sbyte) {
          outputObject = inputObject;
        } else {
          sbyte sbyteValue;
          if (SByte.TryParse(inputObject.ToString(), out sbyteValue)) {
            outputObject = sbyteValue;
          } else {
            return false;
          }
        }
      } else if (type == TYPE_SHORT) {
        if (inputObject is short) {
          outputObject = inputObject;
        } else {
          short shortValue;
          if (Int16.TryParse(inputObject.ToString(), out shortValue)) {
            outputObject = shortValue;
          } else {
            return false;
          }
        }
      } else if (type == TYPE_USHORT) {
        if (inputObject is ushort) {
          outputObject = inputObject;
        } else {
          ushort ushortValue;
          if (UInt16.TryParse(inputObject.ToString(), out ushortValue)) {
            outputObject = ushortValue;
          } else {
            return false;
          }
        }
      } else if (type == TYPE_INT) {
        if (inputObject is int) {
          outputObject = inputObject;
        } else {
          int intValue;
          // Integer text is parsed with the current culture and the default integer style. "42"
          // works, but "42.0" or a double 42.5 (text "42.5") fails rather than rounding.
          if (Int32.TryParse(inputObject.ToString(), out intValue)) {
            outputObject = intValue;
          } else {
            return false;
          }
        }
      } else if (type == TYPE_UINT) {
        if (inputObject is uint) {
          outputObject = inputObject;
        } else {
          uint uintValue;
          if (UInt32.TryParse(inputObject.ToString(), out uintValue)) {
            outputObject = uintValue;
          } else {
            return false;
          }
        }
      } else if (type == TYPE_LONG) {
        if (inputObject is long) {
          outputObject = inputObject;
        } else {
          long longValue;
          if (Int64.TryParse(inputObject.ToString(), out longValue)) {
            outputObject = longValue;
          } else {
            return false;
          }
        }
      } else if (type == TYPE_ULONG) {
        if (inputObject is ulong) {
          outputObject = inputObject;
        } else {
          ulong ulongValue;
          if (UInt64.TryParse(inputObject.ToString(), out ulongValue)) {
            outputObject = ulongValue;
          } else {
            return false;
          }
        }
      } else if (type == TYPE_FLOAT) {
        if (inputObject is float) {
          outputObject = inputObject;
        } else {
          // Non-float input is formatted to invariant text and parsed again, so a double 0.5
          // becomes "0.5" and then 0.5f. AllowThousands lets "1,234.5" parse as 1234.5.
          float floatValue;
          // The invariant culture is used, so "." is the decimal separator on every device.
          if (Single.TryParse(Convert.ToString(inputObject, CultureInfo.InvariantCulture), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatValue)) {
            outputObject = floatValue;
          } else {
            return false;
          }
        }
      } else if (type == TYPE_DOUBLE) {
        if (inputObject is double) {
          outputObject = inputObject;
        } else {
          // The same invariant round trip as the float case: an int 3 becomes "3" and then 3.0.
          double doubleValue;
          if (Double.TryParse(Convert.ToString(inputObject, CultureInfo.InvariantCulture), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out doubleValue)) {
            outputObject = doubleValue;
          } else {
            return false;
          }
        }
      } else if (type == TYPE_DATETIME) {
        if (inputObject is DateTime) {
          outputObject = inputObject;
        } else {
          DateTime datetimeValue;
          // Text dates use DateTime.TryParse with the current culture, unlike the fixed format
          // that ConvertTimeStringToDisplayString requires.
          if (DateTime.TryParse(inputObject.ToString(), out datetimeValue)) {
            outputObject = datetimeValue;
          } else {
            return false;
          }
        }
      } else if (type == TYPE_STRING) {
        // Any non-null value converts to a string, so this branch succeeds for all of them; 12
        // gives "12".
        var inputString = inputObject as string;
        if (inputString != null) {
          outputObject = inputString;
        } else {
          outputObject = inputObject.ToString();
        }
      } else {
        // Unsupported targets, including object, enums and collections, return false so the caller
        // can skip the value.
        outputObject = null;
        return false;
      }
      return true;
    }

    /// <summary>
    /// 型名（名前空間付き）から型を探す。見つからなければnull
    /// </summary>
    public static Type StringToType(string typeName) {
      // Type.GetType alone finds a name only in the calling assembly or the core library. The
      // loaded assemblies are searched next, and the first one that defines the name wins.
      Type type = Type.GetType(typeName);
      if (type != null) {
        return type;
      }
      foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
        type = assembly.GetType(typeName);
        if (type != null) {
          return type;
        }
      }
      return null;
    }

    /// <summary>
    /// 型名からインスタンスを作る
    /// </summary>
    public static T StringToInstance<T>(string typeName) {
      // The found type needs a public parameterless constructor. A name that StringToType cannot
      // find passes null to Activator.CreateInstance, which throws.
      return (T)Activator.CreateInstance(StringToType(typeName));
    }

    /// <summary>
    /// 空白で分けられたスネークケースの文字列をキャメルケースに変換します
    /// </summary>
    public static string ToCamelCase(string the_string) {
      // If there are 0 or 1 characters, just return the string.
      if (the_string == null || the_string.Length < 2) {
        return the_string;
      }

      // Split the string into words.
      string[] words = the_string.Split(
          new char[] { },
          StringSplitOptions.RemoveEmptyEntries);

      // Splitting with an empty separator array splits on whitespace and drops empty entries. The
      // first word is lowercased whole, and later words only get their first letter raised, so
      // "Max level UP" becomes "maxLevelUP".
      string result = words[0].ToLower();
      for (int i = 1; i < words.Length; i++) {
        result +=
            words[i].Substring(0, 1).ToUpper() +
            words[i].Substring(1);
      }

      return result;
    }

    /// <summary>
    /// Splits on underscores, dropping empty parts, and raises each part's first letter while
    /// keeping the rest. "max_level" gives "MaxLevel" and "__id" gives "Id", and a one-character
    /// string is only uppercased.
    /// </summary>
    public static string ToPascalCase(string the_string) {
      // If there are 0 or 1 characters, just return the string.
      if (the_string == null) { return the_string; }
      if (the_string.Length < 2) { return the_string.ToUpper(); }

      // Split the string into words.
      string[] words = the_string.Split(
          new char[] { '_' },
          StringSplitOptions.RemoveEmptyEntries);

      string result = string.Empty;
      foreach (var word in words) {
        result += word.Substring(0, 1).ToUpper() + word.Substring(1);
      }

      return result;
    }

    /// <summary>
    /// Uppercases the first character and lowercases the rest, so "hELLO wORLD" gives "Hello
    /// world". Null and empty strings come back unchanged.
    /// </summary>
    public static string StartCapital(string text) {
      if (text == null) {
        return text;
      }

      if (text.Length < 1) {
        return text;
      }

      var head = text.Substring(0, 1).ToUpper();
      var tail = text.Substring(1, text.Length - 1).ToLower();

      return string.Format("{0}{1}", head, tail);
    }

    /// <summary>
    /// Each read returns a new empty Dictionary&lt;string, object&gt;, the concrete type that the
    /// GetChildAs and CastChildWith helpers cast their argument to.
    /// </summary>
    public static IDictionary NewDictionary {
      get {
        return new Dictionary<string, object>();
      }
    }

    /// <summary>
    /// parent must really be a Dictionary&lt;string, object&gt;, and so must the child value, or a
    /// cast throws InvalidCastException. A missing key logs a message and returns null.
    /// </summary>
    public static IDictionary GetChildAsDict(IDictionary parent, string key) {
      //IDictionaryで回る Keyのみチェック
      if (!((Dictionary<string, object>)parent).ContainsKey(key)) {
        UnityEngine.Debug.Log(key + " : No Key in Response Json!");
        return null;
      }

      return (Dictionary<string, object>)parent[key];
    }
    
    /// <summary>
    /// Same contract as GetChildAsDict, for a child stored as List&lt;object&gt;.
    /// </summary>
    public static IList GetChildAsList(IDictionary parent, string key) {
      //IDictionaryで回る Keyのみチェック
      if (!((Dictionary<string, object>)parent).ContainsKey(key)) {
        UnityEngine.Debug.Log(key + " : No Key in Response Json!");
        return null;
      }

      return (List<object>)parent[key];
    }

    /// <summary>
    /// The value is cast straight to T, so its boxed type must match exactly; a stored long read as
    /// int throws InvalidCastException. A missing key logs and returns default(T), such as 0 for
    /// int or null for a class.
    /// </summary>
    public static T CastChildWith<T>(IDictionary dict, string key) {
      if (!((Dictionary<string, object>)dict).ContainsKey(key)) {
        UnityEngine.Debug.Log(key + " : No Key in Response Json!");
        return default(T);
      }

      return (T)(dict[key]);
    }

    public static long ConvertToUnixTime(DateTime datetime) {
      DateTime sTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      // A Local datetime is converted to UTC first; an Unspecified one is subtracted as is. The
      // fractional seconds are truncated.
      if (datetime.Kind == DateTimeKind.Local) {
        datetime = datetime.ToUniversalTime();
      }
      // 1970-01-01 00:01:05.9 UTC gives 65, and a time one day before the epoch gives -86400.
      return (long)(datetime - sTime).TotalSeconds;
    }

    /// <summary>
    /// Returns null for null, empty or comma-free input, so a single value "a" gives null, not a
    /// one-element array. Otherwise it splits on every comma and keeps empty fields, so "a,,b"
    /// gives three entries.
    /// </summary>
    public static string[] ParseCSVDataToStrArray(string csv) {
      if (string.IsNullOrEmpty(csv)) {
        return null;
      }
      if (!csv.Contains(',')) {
        return null;
      }
      return csv.Split(new char[] { ',' });
    }

    /// <summary>
    /// Turns "key:value" strings into a dictionary: {"hp:10", "x", "atk:5"} gives hp=10 and atk=5,
    /// skipping empty strings and those without a colon. Only the text before the first colon and
    /// the text between the first and second colons is used, so "a:b:c" stores a=b. A repeated key
    /// keeps its last value.
    /// </summary>
    public static Dictionary<string,string> ParseKVPStringsToDict(string[] kvpStrings){
      if (kvpStrings == null) {
        return null;
      }

      var ret = new Dictionary<string, string>();
      foreach(var kvpstr in kvpStrings){
        if (string.IsNullOrEmpty(kvpstr)) {
          continue;
        }
        if (!kvpstr.Contains(':')) {
          continue;
        }

        var tmp = kvpstr.Split(new char[] { ':' });
        ret[tmp[0]] = tmp[1];
      }
      return ret;
    }
    
    /// <summary>
    /// Parses a member name, ignoring case by default. On any failure, such as an unknown name or
    /// null, it logs the exception and returns the value whose underlying number is 0, whether or
    /// not the enum names such a member.
    /// </summary>
    public static T ConvertStringToEnum<T>(string enumValue, bool ignoreCase = true)
    {
      try
      {
        return (T)Enum.Parse(typeof(T), enumValue, ignoreCase);
      }
      catch (Exception e)
      {
        UnityEngine.Debug.LogError(e.ToString());

        return (T)Enum.ToObject(typeof(T), 0);
      }
    }

    /// <summary>
    /// Describes how long ago dateTime was, measured against
    /// UserDataManager.instance.Proxy.DateTimeFromServer rather than the device clock. Returns an
    /// empty string if either string is null or empty. Both must match "yyyy-MM-dd HH:mm:ss"
    /// exactly, or ParseExact throws FormatException.
    /// </summary>
    public static string ConvertTimeStringToDisplayString(string dateTime)
    {
      if (string.IsNullOrEmpty(dateTime))
      {
        return string.Empty;
      }

      if (string.IsNullOrEmpty(UserDataManager.instance.Proxy.DateTimeFromServer))
      {
        return string.Empty;
      }

      var displayDate = string.Empty;

      DateTime currentDate     = DateTime.ParseExact(UserDataManager.instance.Proxy.DateTimeFromServer, "yyyy-MM-dd HH:mm:ss", null);
      DateTime lastDateTime    = DateTime.ParseExact(dateTime, "yyyy-MM-dd HH:mm:ss", null);
      TimeSpan differenceBetweenDates = currentDate - lastDateTime;
      // Buckets run from largest to smallest: whole days first, then the hours component, then
      // minutes. 45 days gives the over-a-month text, 10 days the over-seven-days text, 2 days 5
      // hours "2日前", 3 hours 20 minutes "3時間前", and 40 seconds "0分間前".
      if (30 <= differenceBetweenDates.Days)
      {
        displayDate = "1ヶ月以上前";
      }
      else if (7 <= differenceBetweenDates.Days)
      {
        displayDate = "7日以上前";
      }
      else if (1 <= differenceBetweenDates.Days)
      {
        displayDate = differenceBetweenDates.Days + "日前";
      }
      else if (1 <= differenceBetweenDates.Hours)
      {
        displayDate = differenceBetweenDates.Hours + "時間前";
      }
      else
      {
        displayDate = differenceBetweenDates.Minutes + "分間前";
      }

      return displayDate;
    }
  }
}
