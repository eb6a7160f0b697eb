/*
 * Packs a request object into a dictionary from property name to value by reflection, so
 * subclasses only declare properties named after the keys to send.
 */
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Requestするデータを簡易にDictionaryにしてNetworkManagerに渡す
/// </summary>
public class RequestPack : RequestParam
{
	Dictionary<string, object> m_Data;
	
	/// <summary>
	/// パック
	/// </summary>
	/// <returns>オブジェクト</returns>
	public override object Pack()
	{
		m_Data = new Dictionary<string, object>();
		PropertyInfo[] properties = this.GetType().GetProperties();
		foreach( PropertyInfo property in properties )
		{
			object value = property.GetValue( this, null );
			// Null properties are skipped, but value-type properties such as int are never null,
			// so a value of 0 is still sent.
			if( value != null )
			{
				m_Data[ property.Name ] = value;
			}
		}

		return m_Data;
	}
}
