/*
 * Unpacks the character set response into a UserCharacterSet and stores it as CHARACTER_SET user
 * data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MasterData;
using ApiData;

public class CharacterSetResponseParam : ResponseUnpack
{
	public override void Unpack( string json )
	{
		base.Unpack( json );

		Dictionary<string, object> apires = (Dictionary<string, object>)m_Data;
		IDictionary ret = MasterData.Utility.GetChildAsDict( apires, "api_return" );
		IDictionary recvData = MasterData.Utility.GetChildAsDict( ret, "character_set" );
        // With no character_set object, the method returns before UpdateUserData, so this call
        // leaves the stored set unchanged.
        if ( recvData == null ) { return; }

		Type aType = Utility.StringToType( "ApiData.UserCharacterSet" );
		UserCharacterSet ucs = (UserCharacterSet)MasterTableUtil.ParseFromObject( recvData, aType );
		StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData( UserDataType.CHARACTER_SET, ucs );
	}
}
