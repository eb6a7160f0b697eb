// The game server stand-in's state of one user: plain fields, in memory only (gone when the server
// stops). Created by user_init; the commands read it and change it.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public sealed class UserState
	{
		public long UserId;
		/// <summary>The App-Id the user is bound to: requests carrying it act as this user.</summary>
		public string Uuid;
		public string CryptedUserId;
		public string MiladexUserId = "";
		public string TransferCode;

		public string Name;
		public int Level = 1;
		public int Exp;
		public int Heart = 5;
		public int ExtHeart;
		public int Coin;
		public int Diamond;
		public int FreeDiamond;
		public int HighScore;
		public int MaxCharacter = 100;
		public int MaxFriend = 50;
		public DateTime HeartDate, LoginDate, InsertDate, UpdateDate;

		/// <summary>The client's TutorialHandler.TUTORIAL_STEP value; 8 (FINISH) is done.</summary>
		public int TutorialStep;

		public readonly List<UserCharacterState> Characters = new List<UserCharacterState>();
		/// <summary>The party, by character master id (0 = empty).</summary>
		public int FrontCharaId, SupportCharaId, BottomCharaId, TopCharaId;

		/// <summary>Item master id -> count held.</summary>
		public readonly Dictionary<int, int> Items = new Dictionary<int, int>();
		public readonly List<Present> Presents = new List<Present>();
		public readonly List<Present> ReceivedPresents = new List<Present>();
		/// <summary>User ids this user follows.</summary>
		public readonly List<long> Following = new List<long>();
	}

	public sealed class UserCharacterState
	{
		/// <summary>The user's own character id (not the master id).</summary>
		public int Id;
		public int MasterId, Type, Rarity, Attribution;
		public int Level = 1;
		public int Exp;
		public int SkillLevel = 1;
		public int SkillExp;
		public int Evolution;
	}

	public sealed class Present
	{
		public int Id;
		public int Kind, Type;
		public long FromUserId;
		public int ObjKind, ObjId, ObjValue;
		public string Title, Comment;
		public DateTime FromDate, ToDate, InsertDate;
	}
}
