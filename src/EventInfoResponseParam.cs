/*
 * Unpacks the event info response. It reads the list under api_return.event_info_v2, converts it
 * into a reflection-built List of EventInfo and passes the result to ApiDataManager as EVENT_INFO,
 * even when the result is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MasterData;
using ApiData;

public class EventInfoResponseParam : ResponseUnpack
{
	private List<EventInfo> m_EventInfo;

	public override void Unpack( string json )
	{
		base.Unpack( json );

		Dictionary<string, object> apires = (Dictionary<string, object>)m_Data;
		IDictionary ret = MasterData.Utility.GetChildAsDict( apires, "api_return" );
		IList recvData = MasterData.Utility.GetChildAsList( ret, "event_info_v2" );
		Type aType = Utility.StringToType( "ApiData.EventInfo" );
		Type listType = MasterData.Utility.CreateGenericType( typeof( List<> ), aType );
		m_EventInfo = (List<EventInfo>)MasterTableUtil.ParseFromObject( recvData, listType );

		StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData( ApiDataEnum.EVENT_INFO, m_EventInfo );
	}
}
