/*
 * Unpacks a bingo response into an EventBingoInfo stored as EVENT_BINGO_INFO user data. The same
 * class handles payloads under either event_bingo_info or event_bingo_change_sheet.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using MasterData;
using ApiData;

public class EventBingoInfoResponseParam : ResponseUnpack
{
	private EventBingoInfo m_EventBingoInfo;

	public override void Unpack( string json )
	{
		base.Unpack( json );

		Dictionary<string, object> apires = (Dictionary<string, object>)m_Data;
		IDictionary ret = MasterData.Utility.GetChildAsDict( apires, "api_return" );
		IDictionary recvData = null;
        if (ret.Contains("event_bingo_info"))
        {
		    recvData = MasterData.Utility.GetChildAsDict( ret, "event_bingo_info" );
        }
        // This key is checked second, so when both keys exist the change-sheet payload wins. When
        // neither exists, recvData stays null and is parsed as null.
        if (ret.Contains("event_bingo_change_sheet"))
        {
		    recvData = MasterData.Utility.GetChildAsDict( ret, "event_bingo_change_sheet" );
        }
		Type aType = Utility.StringToType( "ApiData.EventBingoInfo" );
		m_EventBingoInfo = (EventBingoInfo)MasterTableUtil.ParseFromObject( recvData, aType );

		StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData( UserDataType.EVENT_BINGO_INFO, m_EventBingoInfo );
	}
}
