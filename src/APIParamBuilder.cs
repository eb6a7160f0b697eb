/*
 * Builds request and response parameter objects for an API value by turning the value into a class
 * name and instantiating that class by name. Both public methods append a fixed suffix and call
 * MakeClassObject. If that fails, they log the exception and fall back to the generic RequestPack
 * or ResponseUnpack class.
 */
using System;
using UnityEngine;
using MasterData;

/// <summary>
/// Params型作成クラス
/// </summary>
public class APIParamBuilder
{
	private const string REQUEST = "_Request_Param";
	private const string RESPONSE = "_Response_Param";

	/// <summary>
	/// RequestParam型作成
	/// </summary>
	/// <typeparam name="T">RequestParamを継承したクラスか</typeparam>
	/// <param name="api">API</param>
	/// <returns>UnPackクラス</returns>
	public static T MakeRequestParam<T>( API api ) where T : RequestParam
	{
		// api.ToString() runs outside the try, so only failures in building or instantiating the
		// class lead to the fallback.
		string className = api.ToString() + REQUEST;
		try
		{
			return MakeClassObject<T, RequestParam>( className );
		}
		catch ( Exception e )
		{
			Debug.LogError( e.ToString() );
			return Utility.StringToInstance<T>( "RequestPack" );
		}
	}
	
	/// <summary>
	/// ResponseParam型作成
	/// </summary>
	/// <typeparam name="T">ResponseParamを継承したクラスか</typeparam>
	/// <param name="api">API</param>
	/// <returns>UnPackクラス</returns>
	public static T MakeResponseParam<T>( API api ) where T : ResponseParam
	{
		string className = api.ToString() + RESPONSE;
		try
		{
			return MakeClassObject<T, ResponseParam>( className );
		}
		catch ( Exception e )
		{
			Debug.LogError( e.ToString() );
			return Utility.StringToInstance<T>( "ResponseUnpack" );
		}
	}

	/// <summary>
	/// クラスを動的に作り出す
	/// </summary>
	/// <typeparam name="T">指定拡張したいクラス</typeparam>
	/// <typeparam name="U">Tの継承元</typeparam>
	/// <param name="className">作るクラス名</param>
	/// <returns>作ったクラスのインスタンス</returns>
	private static T MakeClassObject<T, U>( string className ) where T : U where U : Base.Object
	{
		// The name is lower-cased before ToPascalCase, so the result does not depend on the enum's
		// casing: a value printing as PUZZLE_START arrives here as puzzle_start_request_param.
		className = MasterData.Utility.ToPascalCase( className.ToString().ToLower() );
		return Utility.StringToInstance<T>( className );
	}
}
