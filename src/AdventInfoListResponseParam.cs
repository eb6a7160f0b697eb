/*
 * Unpacks the advent info response. After the base class parses the JSON into m_Data, it reads
 * api_return.advent_info_list, converts it into a reflection-built List of AdventInfo and stores
 * it as ADVENT_INFO user data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MasterData;
using ApiData;

public class AdventInfoListResponseParam : ResponseUnpack
{
	private List<AdventInfo> m_AdventInfo;

	public override void Unpack( string json )
	{
		base.Unpack( json );

		Dictionary<string, object> apires = (Dictionary<string, object>)m_Data;
		IDictionary ret = MasterData.Utility.GetChildAsDict( apires, "api_return" );
		IList recvData = MasterData.Utility.GetChildAsList( ret, "advent_info_list" );
		Type advType = Utility.StringToType( "ApiData.AdventInfo" );
		Type listType = MasterData.Utility.CreateGenericType( typeof( List<> ), advType );
		m_AdventInfo = (List<AdventInfo>)MasterTableUtil.ParseFromObject( recvData, listType );

		// Both branches store the parse result, so a null result sets ADVENT_INFO to null.
		if ( m_AdventInfo != null )
		{
			StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData( UserDataType.ADVENT_INFO, m_AdventInfo );
		}
		else
		{
			StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData( UserDataType.ADVENT_INFO, null );
		}
	}
}
