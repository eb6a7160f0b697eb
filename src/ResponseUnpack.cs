/*
 * Base JSON unpacking for API responses. Unpack parses the text with MiniJSON into m_Data, which
 * subclasses then cast and walk, and it records in m_Type which shape was stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ApiData;
using MasterData;

/// <summary>
/// json for DataClass
/// </summary>
public class ResponseUnpack : ResponseParam
{
	/// <summary>
	/// レスポンスJSONで各APIの結果が入っているキー
	/// </summary>
	protected const string API_RESULT = "api_return";

	protected object m_Data;
	private Type m_Type;

	/// <summary>
	/// Unpack
	/// </summary>
	/// <param name="json">Response json</param>
	public override void Unpack( string json )
	{
		if ( string.IsNullOrEmpty( json ) )
		{
			return;
		}

		IDictionary dic = MiniJSON.Json.Deserialize<IDictionary>( json );
		if ( dic == null ) // 辞書として解析しないと駄目、リストでも解析出来てしまったら、null
		{
			return;
		}

		try
		{
			// The text is parsed a second time with <br> replaced by newlines, and this second
			// result is the one kept.
			m_Data = MiniJSON.Json.Deserialize<IDictionary>( json.Replace( "<br>", "\n" ) );
			m_Type = typeof( Dictionary<,> );
		}
		catch ( Exception )
		{
			m_Data = MiniJSON.Json.Deserialize<IList>( json );
			m_Type = typeof( List<> );
		}
	}

	protected bool IsList()
	{
		// m_Type stays null when Unpack returned early, so both checks then report false.
		if ( m_Type == null ) return false;
		return MasterData.Utility.IsListType( m_Type );
	}

	protected bool IsDict()
	{
		if ( m_Type == null ) return false;
		return MasterData.Utility.IsDictionaryType( m_Type );
	}
}
