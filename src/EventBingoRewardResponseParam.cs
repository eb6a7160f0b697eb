/*
 * Unpacks the bingo reward response. It reads the api_return.event_bingo_reward object, converts
 * it into an EventBingoReward through a reflection-resolved type and stores it as
 * EVENT_BINGO_REWARD user data.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using MasterData;
using ApiData;

public class EventBingoRewardResponseParam : ResponseUnpack
{
	private EventBingoReward m_EventBingoReward;

	public override void Unpack( string json )
	{
		// base.Unpack must run first because it fills the m_Data read on the next line.
		base.Unpack( json );

		Dictionary<string, object> apires = (Dictionary<string, object>)m_Data;
		IDictionary ret = MasterData.Utility.GetChildAsDict( apires, "api_return" );
		IDictionary recvData = MasterData.Utility.GetChildAsDict( ret, "event_bingo_reward" );
		Type aType = Utility.StringToType( "ApiData.EventBingoReward" );
		m_EventBingoReward = (EventBingoReward)MasterTableUtil.ParseFromObject( recvData, aType );

		StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData( UserDataType.EVENT_BINGO_REWARD, m_EventBingoReward );
	}
}
