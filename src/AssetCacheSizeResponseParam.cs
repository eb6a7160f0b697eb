/*
 * Stores api_return.asset_cache_size.limit as the proxy's asset cache size limit.
 */
using System.Collections;
using System.Collections.Generic;
using MasterData;

public class AssetCacheSizeResponseParam : ResponseUnpack
{
	public override void Unpack( string json )
	{
		base.Unpack( json );

		Dictionary<string, object> apires = (Dictionary<string, object>)m_Data;
		IDictionary ret = MasterData.Utility.GetChildAsDict( apires, "api_return" );
		IDictionary limitInfo = MasterData.Utility.GetChildAsDict( ret, "asset_cache_size" );
		// MiniJSON boxes integers as long, so the value must be unboxed as long before converting
		// to int; unboxing straight to int would throw.
		int nLimit = (int)((long)limitInfo[ "limit" ]);

		StaticMonoBehaviour<UserDataManager>.instance.Proxy.AssetCacheSizeLimit = nLimit;
	}
}
