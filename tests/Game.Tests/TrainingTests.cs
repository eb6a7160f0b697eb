using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Offer = SocialOptionDialogHandler.OfferType;

/// <summary>
/// Training against the game server stand-in, with accounts made by the title's calls, each
/// on its own device id. The offer popup's lists stop at their contents (a serialized array that its
/// prefab fills), so the tests make the rows' button calls on the popup's list handler.
/// </summary>
public class TrainingTests : PlayerWorld
{
	readonly Dictionary<GameServer.UserState, string> m_Devices = new Dictionary<GameServer.UserState, string>();

	public TrainingTests()
	{
		NewDevice();
		SceneManager.RegisterSceneRoot("Training", typeof(Training));
	}

	/// <summary>Waits for the request and the frames after it (where the offer list unlocks).</summary>
	void Settle() { Run(() => !m_Data.IsBusy); Engine.RunFrames(2); }

	/// <summary>A new account as the title makes one, on a new device id of this device, at a level.</summary>
	GameServer.UserState NewUser(int level)
	{
		CryptographicProtection.DeleteUser();
		CryptographicProtection.SetUUId(Guid.NewGuid().ToString());
		GameServer.UserState user = NewPlayer();
		// The user_info that LoginUser sends once the account exists.
		Run(() => m_Data.Proxy.UserInfoData.user_id == user.UserId.ToString());
		user.Level = level;
		m_Devices[user] = CryptographicProtection.GetUUId();
		return user;
	}

	/// <summary>Plays on the user's device: its id in the requests, and its user info read.</summary>
	void Become(GameServer.UserState user)
	{
		CryptographicProtection.SetUUId(m_Devices[user]);
		Wait(m_Data.FetchUserInfo());
	}

	/// <summary>What Training.OnStart and OnClickOffer do: the relations, then the offer popup on a tab.</summary>
	PopupTrainingOfferList OpenOffers(TRAINING_OFFER_LIST tab)
	{
		Succeeds(m_Data.RequestMasterAndRookie());
		var popup = (PopupTrainingOfferList)UIManager.ShowPopup("PopupTrainingOfferList");
		Settle();
		if (tab != TRAINING_OFFER_LIST.FRIEND_LIST) popup.SwitchList((int)tab);
		Settle();
		return popup;
	}

	void Close(PopupTrainingOfferList popup) { popup.Hide(); Run(() => UIManager.CountPopup() == 0); }

	/// <summary>A row's button through the popup's list handler; asserts whether the row completed it and
	/// returns the message of a PopupCommon it brought up (closed with NO), or null.</summary>
	string Act(PopupTrainingOfferList popup, GameServer.UserState friend, Offer type, bool completes = true)
	{
		bool done = false;
		popup.GetComponentInChildren<OfferListHandler>().SendOffer((int)friend.UserId, type, () => done = true);
		Run(() => !m_Data.IsBusy || Find<PopupCommon>() != null);
		string message = null;
		if (Find<PopupCommon>() != null)
		{
			message = Part<UnityEngine.UI.Text>(Find<PopupCommon>(), "m_MessageLabel").text;
			Find<PopupCommon>().OnNO();
			Run(() => Find<PopupCommon>() == null && !m_Data.IsBusy);
		}
		Engine.RunFrames(2);
		Assert.Equal(completes, done);
		return message;
	}

	static ApiData.TrainingRelationList Listed(List<ApiData.TrainingRelationList> list, GameServer.UserState user)
	{
		return Assert.Single(list, x => x.friend_id == user.UserId);
	}

	/// <summary>An offer action sent through the manager, from one user to another.</summary>
	void Send(GameServer.UserState from, GameServer.UserState to, TRAINING_OFFER_ACTION action)
	{
		Become(from);
		Succeeds(m_Data.SendRequestMasterOrRookie((int)to.UserId, action));
	}

	[Fact]
	public void AMastersOfferIsAcceptedBothListsShowItAndTheRookiesStepsRewardBoth()
	{
		GameServer.UserState master = NewUser(20), rookie = NewUser(1);
		Become(master);
		Succeeds(m_Data.RequestAddFriend((int)rookie.UserId));
		PopupTrainingOfferList popup = OpenOffers(TRAINING_OFFER_LIST.FRIEND_LIST);
		Listed(m_Data.Proxy.TrainingRequestList, rookie);
		Act(popup, rookie, Offer.SEND);
		popup.SwitchList((int)TRAINING_OFFER_LIST.SENDED_LIST);
		Settle();
		Assert.True(Listed(m_Data.Proxy.TrainingRequestList, rookie).is_rookie);
		Assert.Equal(rookie.CryptedUserId, Listed(m_Data.Proxy.TrainingRequestList, rookie).crypted_friend_id);
		Close(popup);

		// Home's training popup fetch tells the rookie an offer waits; the master offers to be theirs.
		Become(rookie);
		Succeeds(m_Data.FetchTrainingPopup());
		Assert.True(m_Data.Proxy.TrainingNotice);
		popup = OpenOffers(TRAINING_OFFER_LIST.RECPTION_LIST);
		Assert.True(Listed(m_Data.Proxy.TrainingRequestList, master).is_master);
		Act(popup, master, Offer.APPROVAL);
		Assert.True(Listed(m_Data.Proxy.MasterAndRookieList, master).is_master);
		Close(popup);

		Become(master);
		Succeeds(m_Data.RequestMasterAndRookie());
		ApiData.TrainingRelationList row = Listed(m_Data.Proxy.MasterAndRookieList, rookie);
		Assert.True(row.is_rookie);

		// The rookie reaches Lv10: the rookie row's achievements (Training.OnClickItem's popup) show
		// two steps done, and each side gets their rewards once.
		rookie.Level = 10;
		var achievements = (PopupTrainingAchivement)UIManager.ShowPopup("PopupTrainingAchivement", new Dictionary<string, object> { ["friendData"] = row });
		Run(() => !m_Data.IsBusy);
		Assert.Equal(rookie.Name, Part<UnityEngine.UI.Text>(achievements, "txtName").text);
		Assert.Equal(new[] { true, true, false, false }, m_Data.Proxy.TrainingAchivementList.Select(a => a.is_achivement));
		int coin = master.Coin;
		Succeeds(m_Data.FetchTrainingPopup());
		Assert.Equal(2, m_Data.Proxy.TrainingRewardList.Count(r => !r.from_master));
		Assert.Equal(coin + 500, master.Coin);
		Succeeds(m_Data.FetchTrainingPopup());
		Assert.Empty(m_Data.Proxy.TrainingRewardList);
		Become(rookie);
		Succeeds(m_Data.FetchTrainingPopup());
		Assert.Equal(2, m_Data.Proxy.TrainingRewardList.Count(r => r.from_master));
	}

	[Fact]
	public void WithdrawnAndRefusedOffersAreGoneAndARelationEndsOnlyOnConfirm()
	{
		GameServer.UserState master = NewUser(20), rookie = NewUser(1);
		Become(master);
		PopupTrainingOfferList popup = OpenOffers(TRAINING_OFFER_LIST.SENDED_LIST);
		Act(popup, rookie, Offer.SEND);
		Act(popup, rookie, Offer.DELETE);
		Close(popup);

		// The withdrawn offer is gone: accepting it is refused and the row stays. Below the rookie
		// limit the rookie asks the friend to be their master instead, and the friend refuses.
		Become(rookie);
		popup = OpenOffers(TRAINING_OFFER_LIST.RECPTION_LIST);
		Assert.Empty(m_Data.Proxy.TrainingRequestList);
		Assert.Equal("届いたオファーがありません", Act(popup, master, Offer.APPROVAL, false));
		Act(popup, master, Offer.SEND);
		Close(popup);
		Become(master);
		popup = OpenOffers(TRAINING_OFFER_LIST.RECPTION_LIST);
		Assert.True(Listed(m_Data.Proxy.TrainingRequestList, rookie).is_rookie);
		Act(popup, rookie, Offer.CANCEL);
		popup.SwitchList((int)TRAINING_OFFER_LIST.RECPTION_LIST);
		Settle();
		Assert.Empty(m_Data.Proxy.TrainingRequestList);
		Act(popup, rookie, Offer.SEND);
		Close(popup);
		Send(rookie, master, TRAINING_OFFER_ACTION.ACCEPT_OFFER);
		Become(master);

		// The training scene's cancel button: a "no" in the confirm sends nothing, a "yes" ends it.
		SceneDirector.instance.NextScene(Scenes.TRAINING);
		Run(() => Started(Find<Training>()) && !m_Data.IsBusy);
		Training training = Find<Training>();
		training.SendTrainingCancel(new Dictionary<string, object> { ["confirm"] = false }, (int)rookie.UserId);
		Run(() => !m_Data.IsBusy);
		Succeeds(m_Data.RequestMasterAndRookie());
		Listed(m_Data.Proxy.MasterAndRookieList, rookie);
		training.SendTrainingCancel(new Dictionary<string, object> { ["confirm"] = true }, (int)rookie.UserId);
		Run(() => !m_Data.IsBusy);
		Succeeds(m_Data.RequestMasterAndRookie());
		Assert.Empty(m_Data.Proxy.MasterAndRookieList);
	}

	[Fact]
	public void WithAMasterAndFiveRookiesNoOfferIsAcceptedButOneCanStillBeRefused()
	{
		GameServer.UserState user = NewUser(20), master = NewUser(20), asking = NewUser(1);
		var rookies = Enumerable.Range(0, 5).Select(i => NewUser(1)).ToList();
		Send(master, user, TRAINING_OFFER_ACTION.SEND_OFFER);
		Send(user, master, TRAINING_OFFER_ACTION.ACCEPT_OFFER);
		Send(asking, user, TRAINING_OFFER_ACTION.SEND_OFFER);
		foreach (GameServer.UserState rookie in rookies)
		{
			Send(user, rookie, TRAINING_OFFER_ACTION.SEND_OFFER);
			Send(rookie, user, TRAINING_OFFER_ACTION.ACCEPT_OFFER);
		}

		// Six relations make the popup tell its list handler the limit is reached: accepting shows why
		// and sends nothing; refusing still goes through.
		Become(user);
		PopupTrainingOfferList popup = OpenOffers(TRAINING_OFFER_LIST.RECPTION_LIST);
		Assert.Equal(6, m_Data.Proxy.MasterAndRookieList.Count);
		Listed(m_Data.Proxy.TrainingRequestList, asking);
		int requests = 0;
		m_Server.Log += line => requests++;
		Assert.Equal("師匠と弟子の人数が上限に達しています", Act(popup, asking, Offer.APPROVAL, false));
		Assert.Equal(0, requests);
		Act(popup, asking, Offer.CANCEL);
		Assert.Equal(1, requests);
	}
}
