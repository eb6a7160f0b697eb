using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Rankings, friends and hearts against the game server stand-in, with other
/// players made on the server beside the one the title makes: the friend scene's search, its result
/// list and the confirmation its rows open, the heart and release handlers, and the rankings.
/// </summary>
public class FriendTests : PlayerWorld
{
	readonly GameServer.UserState m_User;

	public FriendTests()
	{
		// A new player as the title makes one: version, assets and master data, the first draw, the account.
		NewDevice(("Friend", typeof(Friend)), ("Ranking", typeof(RankingScene)));
		m_User = NewPlayer();
	}

	static string Text(Component c, string name) { return c.transform.Find(name).GetComponent<Text>().text; }

	/// <summary>Another player, made on the server from another device, with a high score.</summary>
	GameServer.UserState NewUser(string name, int highScore)
	{
		GameServer.UserState user = OtherPlayer(name);
		user.HighScore = highScore;
		return user;
	}

	/// <summary>Opens the friend scene and waits for its start: the friend fetch and the list's first page.</summary>
	Friend OpenFriend()
	{
		SceneDirector.instance.NextScene(Scenes.FRIEND);
		Run(() => Started(Find<Friend>()) && !m_Data.IsBusy);
		return Find<Friend>();
	}

	/// <summary>The friend scene's search button, the id typed and searched: the result list
	/// (PopupFriendList), once its search is answered.</summary>
	PopupFriendSearchResult Search(string id)
	{
		Find<Friend>().OnFriendSearch();
		PopupFriendSearch search = Find<PopupFriendSearch>();
		search.transform.Find("m_IdField").GetComponent<InputField>().text = id;
		search.OnSearch();
		Run(() => !m_Data.IsBusy);
		Engine.RunFrames(2);
		return Find<PopupFriendSearchResult>();
	}

	/// <summary>Waits for a PopupCommon, closes it with OK (or NO) and waits till it is gone; returns its message.</summary>
	string ClosePopupCommon(bool confirm)
	{
		Run(() => Find<PopupCommon>() != null);
		PopupCommon popup = Find<PopupCommon>();
		string message = Text(popup, "m_MessageLabel");
		if (confirm) popup.OnOK(); else popup.OnNO();
		Run(() => Find<PopupCommon>() == null);
		return message;
	}

	[Fact]
	public void SearchByIdFollowSendAHeartAndRelease()
	{
		GameServer.UserState other = NewUser("ライバル", 100);
		Friend friend = OpenFriend();
		PopupFriendSearchResult result = Search(other.CryptedUserId);
		ApiData.FriendSearchResult found = Assert.Single(m_Data.Proxy.FriendSearchResult);
		Assert.Equal("ライバル", found.name);
		Assert.False(found.following);

		result.OnClickList(0);
		Find<PopupFriendSearchedConfirm>().OnYES();
		Assert.Equal("フレンド登録が完了しました", ClosePopupCommon(true));
		Assert.Equal(new[] { m_User.UserId, other.UserId }, m_Data.Proxy.RankingFriend.Select(r => (long)r.user_id).OrderBy(x => x));

		// The list Friend pages in: the followed player, a heart still to send.
		Succeeds(m_Data.RequestFollowerAndFriend(0, 10));
		ApiData.FriendSearchResult listed = Assert.Single(m_Data.Proxy.FollowerAndFriendList);
		Assert.True(listed.following && listed.is_heart);
		Assert.True(friend.IsHeartSendable(m_Data.Proxy.RankingFriend));

		friend.OnSendHeartToAllFriends(listed.user_id);
		Assert.Equal("ハートを送りました", ClosePopupCommon(true));
		GameServer.Present heart = Assert.Single(other.Presents);
		Assert.Equal(m_User.UserId, heart.FromUserId);
		Assert.Equal((int)ItemIcon.KIND_HEART, heart.ObjKind);
		Succeeds(m_Data.RequestListFriend());
		Assert.False(friend.IsHeartSendable(m_Data.Proxy.RankingFriend));

		// What PopupFriendDetail hands FriendModule when its removal is confirmed (its avatar needs the scene's model).
		new FriendModule().ReleaseFriend(new Dictionary<string, object> { ["confirm"] = true, ["id"] = found.user_id }, null);
		Assert.Equal("フレンドの解除が完了しました", ClosePopupCommon(true));
		Assert.Empty(m_User.Following);
		Assert.Single(m_Data.Proxy.RankingFriend);
	}

	[Fact]
	public void RankingsComeInScoreOrder()
	{
		m_User.HighScore = 5000;
		GameServer.UserState top = NewUser("トップ", 9000);
		NewUser("ビリ", 1000);
		m_User.Following.Add(top.UserId);

		SceneDirector.instance.NextScene(Scenes.RANKING);
		Run(() => Find<RankingScene>() != null && m_Data.Proxy.MyHighScoreRanking != null && !m_Data.IsBusy);
		Assert.Equal(2, m_Data.Proxy.MyHighScoreRanking.rank);

		// The nationwide list as PopupEventRanking asks for it.
		Succeeds(m_Data.RequestHighScoreRankingList(0, 30));
		Assert.Equal(new[] { "トップ", m_User.Name, "ビリ" }, m_Data.Proxy.HighScoreRanking.Select(r => r.name));
		Assert.Equal(new[] { 1, 2, 3 }, m_Data.Proxy.HighScoreRanking.Select(r => r.rank));

		Find<RankingScene>().OnClick_WeeklyRanking();
		Run(() => Find<PopupWeeklyRanking>() != null && !m_Data.IsBusy);
		Engine.RunFrames(90);
		Assert.Equal(new[] { 9000, 5000 }, m_Data.Proxy.RankingFriend.Select(r => r.score));
		Assert.Equal(1, Find<PopupWeeklyRanking>().transform.Find("m_NumFriend").GetComponent<NumberManager>().Value);
	}

	[Fact]
	public void AnIdThatMatchesNobodyShowsTheNoUserText()
	{
		NewUser("ライバル", 100);
		OpenFriend();
		PopupFriendSearchResult result = Search("NOBODY");
		Assert.Empty(m_Data.Proxy.FriendSearchResult);
		Assert.Equal("検索内容に該当するユーザーが\n存在しません", Text(result, "m_TextBody"));
	}

	[Fact]
	public void AFullFriendListRefusesTheFollowBeforeAsking()
	{
		GameServer.UserState other = NewUser("ライバル", 100), third = NewUser("サード", 100);
		m_User.MaxFriend = 1;
		m_User.Following.Add(third.UserId);
		Run(m_Data.FetchUserInfo());
		OpenFriend();

		PopupFriendSearchResult result = Search("ライバル");
		result.OnClickList(0);
		Assert.Equal("フレンドがいっぱいです", ClosePopupCommon(true));
		Assert.DoesNotContain(other.UserId, m_User.Following);
	}

	[Fact]
	public void ARefusedHeartShowsTheErrorAndNotTheSentMessage()
	{
		GameServer.UserState other = NewUser("ライバル", 100);
		Friend friend = OpenFriend();

		// Not followed: the server refuses; closing the error ends the send without the sent message.
		friend.OnSendHeartToAllFriends(checked((int)other.UserId));
		Run(() => Find<PopupCommon>() != null);
		Assert.StartsWith("通信エラー:", Text(Find<PopupCommon>(), "m_TitleLable"));
		ClosePopupCommon(false);
		Run(() => !m_Data.IsBusy);
		Engine.RunFrames(120);
		Assert.Null(Find<PopupCommon>());
		Assert.Empty(other.Presents);
	}
}
