/*
 * Unpacks the battle info response. It reads the api_return.battle_info list, converts it into a
 * reflection-built List of BattleInfo and passes the result to ApiDataManager as BATTLE_INFO, even
 * when the result is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MasterData;
using ApiData;

public class BattleInfoResponseParam : ResponseUnpack
{
	private List<BattleInfo> m_BattleInfo;

	public override void Unpack( string json )
	{
		base.Unpack( json );

		Dictionary<string, object> apires = (Dictionary<string, object>)m_Data;
		IDictionary ret = MasterData.Utility.GetChildAsDict( apires, "api_return" );
		IList recvData = MasterData.Utility.GetChildAsList( ret, "battle_info" );
		Type aType = Utility.StringToType( "ApiData.BattleInfo" );
		Type listType = MasterData.Utility.CreateGenericType( typeof( List<> ), aType );
		m_BattleInfo = (List<BattleInfo>)MasterTableUtil.ParseFromObject( recvData, listType );

		StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData( ApiDataEnum.BATTLE_INFO, m_BattleInfo );
	}
}
