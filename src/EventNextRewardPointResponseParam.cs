/*
 * Unpacks the next reward point response. The reward data sits one level deeper, at
 * api_return.event_next_reward_point.next_point_reward, and is parsed into an EventNextReward
 * stored in ApiDataManager as EVENT_NEXT_REWARD.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using MasterData;
using ApiData;

public class EventNextRewardPointResponseParam : ResponseUnpack
{
	private EventNextReward m_EventNextReward;

	public override void Unpack( string json )
	{
		base.Unpack( json );

		Dictionary<string, object> apires = (Dictionary<string, object>)m_Data;
		IDictionary ret = MasterData.Utility.GetChildAsDict( apires, "api_return" );
		IDictionary recvData = MasterData.Utility.GetChildAsDict( ret, "event_next_reward_point" );
        // When the outer object is null, EVENT_NEXT_REWARD is explicitly set to null rather than
        // left holding its previous value.
        if (recvData != null)
        {
			IDictionary rewardData = MasterData.Utility.GetChildAsDict( recvData, "next_point_reward" );
			Type aType = Utility.StringToType( "ApiData.EventNextReward" );
			m_EventNextReward = (EventNextReward)MasterTableUtil.ParseFromObject( rewardData, aType );
			StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData( ApiDataEnum.EVENT_NEXT_REWARD, m_EventNextReward );
        }
        else
        {
			StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData( ApiDataEnum.EVENT_NEXT_REWARD, null );
        }
	}
}
