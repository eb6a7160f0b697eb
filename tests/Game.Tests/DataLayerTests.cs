/*
 * Checks the data layer with no world or server behind it: request params looked up by API name
 * and packed into dictionaries, master records parsed from MiniJSON output, the Utility
 * conversions those parsers rely on, and EncryptionManager's save and read round trip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

public class DataLayerTests
{
	[Fact]
	public void RequestParamIsFoundByApiNameAndPacksItsPropertiesAsKeys()
	{
		var param = APIParamBuilder.MakeRequestParam<UserInitRequestParam>(API.USER_INIT);
		param.chara_id = 3;

		var packed = (Dictionary<string, object>)param.Pack();

		Assert.Equal(3, packed["chara_id"]);
		// Only the property that was set is expected in the packed keys; the unset name must be
		// absent, not packed as null.
		Assert.False(packed.ContainsKey("name"));

		// Every API value whose request class exists resolves to it, not to the RequestPack fallback.
		foreach (API api in Enum.GetValues(typeof(API)))
		{
			// USER_INFO, for example, becomes "user_info_request_param" and then
			// "UserInfoRequestParam", the same casing rule checked further down.
			string name = MasterData.Utility.ToPascalCase((api + "_Request_Param").ToLower());
			// APIs with no matching class are skipped, since those are the ones expected to fall
			// back.
			if (MasterData.Utility.StringToType(name) != null)
				Assert.Equal(name, APIParamBuilder.MakeRequestParam<RequestParam>(api).GetType().Name);
		}
	}

	[Fact]
	public void MasterTableParsesJsonRecordsIntoMasterClasses()
	{
		// The record mixes a quoted rarity, an upper-case SKILL_ID key and an unknown key; the
		// parse must turn "4" into 4, match skill_id regardless of case, and ignore the unknown
		// key.
		var json = MiniJSON.Json.Deserialize("[{\"id\":7,\"name\":\"Ann\",\"rarity\":\"4\",\"SKILL_ID\":12,\"unknown\":1}]");

		var table = (List<MasterData.CharacterMaster>)MasterTableUtil.ParseFromObject(json, typeof(List<MasterData.CharacterMaster>));

		var record = Assert.Single(table);
		Assert.Equal(7, record.id);
		Assert.Equal("Ann", record.name);
		Assert.Equal(4, record.rarity);
		Assert.Equal(12, record.skill_id);
	}

	[Fact]
	public void UtilityConvertsTheValuesTheParsersMeet()
	{
		object value;
		// MiniJSON hands integers over as long, so the int target needs this narrowing.
		Assert.True(MasterData.Utility.TryParse(5L, typeof(int), out value));
		Assert.Equal(5, value);
		Assert.True(MasterData.Utility.TryParse("2.5", typeof(float), out value));
		Assert.Equal(2.5f, value);
		// On a comma-decimal device the data's dot still parses, from text and from a JSON number.
		var culture = CultureInfo.CurrentCulture;
		// de-DE writes decimals with a comma.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Assert.True(MasterData.Utility.TryParse("2.5", typeof(float), out value));
			Assert.Equal(2.5f, value);
			Assert.True(MasterData.Utility.TryParse(2.5, typeof(float), out value));
			Assert.Equal(2.5f, value);
		}
		finally
		{
			// The culture is thread-wide, so it is put back even when an assert fails, keeping it
			// out of later tests.
			CultureInfo.CurrentCulture = culture;
		}
		Assert.False(MasterData.Utility.TryParse("x", typeof(int), out value));
		Assert.Equal("GashaDoVer2ResponseParam", MasterData.Utility.ToPascalCase("gasha_do_ver2_response_param"));
		Assert.Equal(typeof(ApiData.UserInfo), MasterData.Utility.StringToType("ApiData.UserInfo"));
		Assert.Null(MasterData.Utility.StringToType("ApiData.NoSuchRecord"));
	}

	[Fact]
	public void EncryptionManagerReadsBackWhatItSaved()
	{
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
		string json = "{\"name\":\"" + new string('a', 3000) + "\",\"level\":12}";
		try
		{
			var manager = EncryptionManager.GetInstance();
			manager.savaData(json, path);

			// The saved file must not show the plain JSON, yet reading it back must give the exact
			// string.
			Assert.DoesNotContain("level", File.ReadAllText(path));
			Assert.Equal(json, manager.getData(path));
		}
		finally
		{
			File.Delete(path);
		}
	}
}
