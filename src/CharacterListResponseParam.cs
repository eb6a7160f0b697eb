/*
 * Unpacks the character list response. It reads api_return.character_list, converts it into a List
 * of UserCharacter whose type is built by reflection and passes it to UserDataManager as
 * CHARACTER_LIST.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MasterData;
using ApiData;

public class CharacterListResponseParam : ResponseUnpack
{
	public override void Unpack( string json )
	{
		base.Unpack( json );

		Dictionary<string, object> apires = (Dictionary<string, object>)m_Data;
		IDictionary ret = MasterData.Utility.GetChildAsDict( apires, "api_return" );
		IList recvData = MasterData.Utility.GetChildAsList( ret, "character_list" );
		Type aType = Utility.StringToType( "ApiData.UserCharacter" );
		Type listType = MasterData.Utility.CreateGenericType( typeof( List<> ), aType );
		List<UserCharacter> uc = (List<UserCharacter>)MasterTableUtil.ParseFromObject( recvData, listType );
		StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData( UserDataType.CHARACTER_LIST, uc );
	}
}
