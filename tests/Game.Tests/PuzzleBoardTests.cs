using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Lean.Touch;
using UnityEngine;
using Xunit;

// The puzzle board: the puzzle scene's processes on one object as the scene holds them, the steps of
// PuzzleManager.OnStart driven in its order, the board from the game's own spawner.
public class PuzzleBoardTests : IDisposable
{
	const PIECE_TYPE R = PIECE_TYPE.RED, Y = PIECE_TYPE.YELLOW, B = PIECE_TYPE.BLUE;
	PuzzleManager P;

	public PuzzleBoardTests()
	{
		Engine.Reset();
		Application.SetDataRoot(Path.Combine(Path.GetTempPath(), "d1-" + Guid.NewGuid()));
		// The master data as MasterLoad leaves it: the project's tables through the game's parser,
		// and one more skill: クロス (type 1, category 7 = XcrossBurst), gauge 10.
		var master = StaticMonoBehaviour<MasterDataManager>.instance;
		var skills = (List<MasterData.SkillMaster>)Table<MasterData.SkillMaster>("SkillTable");
		skills.Add(new MasterData.SkillMaster { id = 99, type = 1, category = 7, name = "", lv1_charge = 10, lv1_power = 1 });
		master.MasterRecords = new Dictionary<MasterType, object> { [MasterType.SKILL] = skills,
			[MasterType.GLOBAL_DATA] = Table<MasterData.GlobalDataMaster>("GlobalData"), [MasterType.CHARACTER] = Table<MasterData.CharacterMaster>("CharacterTable") };
		typeof(MasterDataManager).GetProperty("IsReady").SetValue(master, true);
		// What login and puzzle_start give: front character 2 (white) with skill 99, one enemy.
		var proxy = StaticMonoBehaviour<UserDataManager>.instance.Proxy;
		proxy.TutorialSetp = (int)TutorialHandler.TUTORIAL_STEP.FINISH;
		proxy.PuzzleUser = new ApiData.PuzzleUserData { score_bonus = 1200 };
		proxy.PuzzleCharacter = new ApiData.PuzzleUserCharacter { front = new ApiData.Front { id = 2, chara_lv = 1, skill_lv = 1, override_skill_id = 99 } };
		proxy.Enemies = new List<ApiData.EnemyData> { new ApiData.EnemyData { id = 1, hp = 1000 } };
		proxy.ChestData = new List<ApiData.PuzzleChest>();
		StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.CHARACTER_SET, new ApiData.UserCharacterSet { front_chara_id = 2 });

		// The piece prefab's children: its renderer and hint.
		var prefab = Resources.Load<GameObject>("Prefabs/Piece");
		Fill(Child(prefab, "Render").AddComponent<PieceRenderer>()).gameObject.AddComponent<SpriteRenderer>();
		Child(prefab, "PieceHint").AddComponent<PieceHint>();
		var go = new GameObject("PuzzleManager");
		go.SetActive(false);
		foreach (var t in new[] { typeof(PieceSpawner), typeof(PieceProcess), typeof(MatchProcess), typeof(ScoreProcess), typeof(FeverProcess), typeof(ComboProcess), typeof(TimeProcess),
			typeof(CoinProcess), typeof(SkillProcess), typeof(ItemProcess), typeof(GrayscaleControl), typeof(CutinProcess), typeof(PuzzleManager) })
			Fill(go.AddComponent(t));
		go.SetActive(true);
		P = PuzzleManager.instance;
		// What the scene's prefabs hold: the sprite effect's animated star, the time label, a player and an enemy.
		var sprite = (GameObject)Get(P.EffectManager, "SpriteEffectPrefab");
		Field(typeof(PieceSpriteEffect), "m_Star").SetValue(Child(sprite, "Effect").AddComponent<PieceSpriteEffect>(), Child(sprite, "Star").AddComponent<Animator>().gameObject);
		((GameObject)Get(P.EffectManager, "TimeAdd")).AddComponent<UnityEngine.UI.Text>();
		((List<AvatarControllerBase>)Get(P.AvatarObjManager, "m_PlayerCtrlList")).AddRange(new AvatarControllerBase[] { Child(go, "P").AddComponent<PlayerController>(), null, null });
		((List<AvatarControllerBase>)Get(P.AvatarObjManager, "m_EnemyCtrlList")).Add(Child(go, "E").AddComponent<EnemyController>());
	}

	public void Dispose() { P.InputManager.enabled = false; }	// leaves the finger events

	// OnStart's steps after the opening: avatars, passives, board, input, fever, then the timer.
	void Open(PassiveBase passive = null)
	{
		Engine.RunFrame();
		AvatarManager.instance.LoadAvatars();
		if (passive != null) passive.Setup();
		P.Spawner.IsRespawn = true;
		P.Processor.IsStarted = true;
		P.InputManager.UnLock();
		P.FeverProcessor.Setup();
		Assert.True(Engine.RunUntil(Settled, 600));
		P.TimeProcessor.TimerStart();
		PieceUtils.ShuffleCtrl = new ShuffleControl();
		// No line anywhere: colour (x + 2y) % 6.
		for (int x = 0; x < 7; x++)
			for (int y = 0; y < 7; y++)
				At(x, y).SetPieceType((PIECE_TYPE)((x + 2 * y) % 6));
	}

	[Fact]
	public void SwipeThatMakesALineOfThreeClearsItDropsTheColumnsAndScores()
	{
		Open();
		Paint(R, (1, 0), (2, 1));
		Piece fallen = At(1, 1), src = At(2, 1);

		// Finger down on (2,1) and a swipe down: it swaps with (2,0) and row 0 reads red, red, red.
		var camera = (Camera)Get(P.InputManager, "m_PuzzleCamera");
		var finger = new LeanFinger { ScreenPosition = (Vector2)camera.WorldToScreenPoint(src.transform.position) };
		LeanTouch.RaiseFingerDown(finger);
		finger.LastScreenPosition = finger.ScreenPosition;
		finger.ScreenPosition += new Vector2(0, -40);
		LeanTouch.RaiseFingerSet(finger);
		LeanTouch.RaiseFingerUp(finger);

		Assert.True(Engine.RunUntil(() => Destroyed(R) == 3, 300));
		Assert.Equal(1, P.ComboProcessor.Combo);
		// Each piece: 100 (FormulaPiece) + 10 % for combos 1 to 10 (FormulaPieceCombo); 0.4 coin.
		Assert.Equal(330, P.ScoreProcessor.Score);
		Assert.Equal(1200, P.CoinProcessor.Coin);
		// The player's score bonus (1200 = x1.2) is applied at the end.
		P.ScoreProcessor.FinalScore();
		Assert.Equal(396, P.ScoreProcessor.Score);

		Assert.True(Engine.RunUntil(() => Settled() && At(1, 0) == fallen, 600));
		Assert.Equal(0f, fallen.transform.localPosition.y);
	}

	[Fact]
	public void LinesOfFourFiveAndThreePlusThreeMakeLineColourAndAreaBombs()
	{
		Open();
		Paint(R, (1, 0), (2, 0), (3, 0));
		Paint(Y, (0, 6), (1, 6), (3, 6), (4, 6));
		Paint(B, (4, 2), (5, 2), (6, 2), (6, 3), (6, 4));
		Piece four = At(1, 0), five = At(2, 6), corner = At(6, 2);
		foreach (var p in new[] { four, five, corner }) P.MatchProcessor.PieceMatchProcess(p);

		Assert.True(Engine.RunUntil(() => Destroyed(R) == 3 && Destroyed(Y) == 4 && Destroyed(B) == 4, 300));
		// A row of four gives a column bomb, five a colour bomb, an L of 3 + 3 an area bomb.
		Assert.Equal(PIECE_CATEGORY.VLINE, four.Category);
		Assert.Equal(PIECE_TYPE.COLOR, five.PieceType);
		Assert.Equal(PIECE_CATEGORY.AREA, corner.Category);
		Assert.All(new[] { four, five, corner }, p => Assert.Equal(PIECE_STATUS.IDLE, p.Status));
	}

	[Theory]
	[InlineData(PIECE_CATEGORY.VLINE, 7)]	// its column
	[InlineData(PIECE_CATEGORY.AREA, 24)]	// 5x5 around it; it stays for a second blast
	[InlineData(PIECE_CATEGORY.NORMAL, 10)]	// a colour bomb swapped with green: itself and the 9 greens
	public void ABombClearsItsArea(PIECE_CATEGORY kind, int cleared)
	{
		Open();
		P.Processor.IsStarted = false;	// no refill meanwhile
		Piece bomb = At(3, 3);
		if (kind == PIECE_CATEGORY.NORMAL)
		{
			bomb.SetPieceType(PIECE_TYPE.COLOR);
			P.Processor.MatchAndUndo(bomb.gameObject, At(4, 3).gameObject);
		}
		else
		{
			bomb.ChangeCategory(kind);
			P.MatchProcessor.DestroyProcess(new Vector2(-1, -1), bomb);
		}

		Assert.True(Engine.RunUntil(() => Total() >= cleared, 120));
		Engine.RunFrames(5);
		Assert.Equal(cleared, Total());
		if (kind == PIECE_CATEGORY.AREA) Assert.Equal(bomb.gameObject, At(3, 3).gameObject);
	}

	[Fact]
	public void ALineBombSwappedWithAColourBombMakesEveryPieceOfItsColourALineBomb()
	{
		Open();
		P.Processor.IsStarted = false;	// no refill meanwhile
		Piece colour = At(3, 3), line = At(4, 3);	// the line is green, as are 8 more in columns 0, 2, 4 and 6
		colour.SetPieceType(PIECE_TYPE.COLOR);
		line.ChangeCategory(PIECE_CATEGORY.VLINE);
		P.Processor.MatchAndUndo(colour.gameObject, line.gameObject);

		// Every green goes, each now a column bomb: with the colour bomb's own, columns 0, 2, 3, 4 and 6.
		Assert.True(Engine.RunUntil(() => Total() >= 35, 300));
		Engine.RunFrames(5);
		Assert.Equal(9, Destroyed(PIECE_TYPE.GREEN));
	}

	[Fact]
	public void AFullGaugeLetsTheSkillClearItsCellsAndFeverTakesInTheNeighbours()
	{
		Open();
		Engine.RunFrames(60);	// the skill cut-ins are set up a second after the avatars
		// Skill 99 at level 1 needs 10 points, one per cleared piece; then the skill button works.
		for (int i = 1; i < 10; i++) P.FeverProcessor.GainFever();
		Assert.False(P.SkillProcessor.IsSkillMax);
		P.FeverProcessor.GainFever();
		Assert.True(P.SkillProcessor.IsSkillMax);
		int time = P.TimeProcessor.TimeLeft;
		P.Processor.IsStarted = false;	// no refill meanwhile
		P.SkillProcessor.UseSkill();
		// Both diagonals through the centre (13 cells) go, and the skill gives 2 s.
		Assert.True(Engine.RunUntil(() => Total() >= 13 && !P.SkillProcessor.IsInSkill, 300));
		Assert.Equal(13, Total());
		Assert.Equal(time + 2, P.TimeProcessor.TimeLeft);

		// Fever (the NormalRule skill's effect): a cleared piece takes its four neighbours along.
		P.FeverProcessor.FeverTime(2);
		P.MatchProcessor.DestroyProcess(new Vector2(-1, -1), At(3, 1));
		Assert.True(Engine.RunUntil(() => Total() == 18, 120));
		Assert.True(Engine.RunUntil(() => !P.IsFever, 200));
		P.MatchProcessor.DestroyProcess(new Vector2(-1, -1), At(0, 3));
		Engine.RunFrames(30);
		Assert.Equal(19, Total());
	}

	[Fact]
	public void PassivesAddTimeOrPlaceBombsAndPercentUpsRaiseTheFinalScoreAndCoins()
	{
		var factory = new SkillFactory();
		PassiveBase Passive(int type, int category, int power)
		{
			var logic = factory.CreatePassiveLogic(new PassiveSkill { passive = type, category = category });
			logic.Prepare(new MasterData.SkillMaster { name = "", lv1_power = power }, 1);
			return logic;
		}
		// 時間延長 +5 s, +20 % score, +50 % coins, three area bombs on the first board.
		Passive(1, 1, 5).Setup();
		Passive(2, 1, 20).Setup();
		Passive(3, 1, 50).Setup();
		Open(Passive(5, 8, 3));
		Assert.Equal(PuzzleDataManager.TotalTurn + 5, P.TimeProcessor.TimeLeft);
		var areas = PieceUtils.GetAllPieces().Select(v => At((int)v.x, (int)v.y)).Where(p => p.Category == PIECE_CATEGORY.AREA).ToList();
		Assert.InRange(areas.Count, 1, 3);
		Assert.All(areas, p => Assert.Equal(1, p.Life));

		// A time piece adds 3 s; a second of play takes one off.
		var piece = At(0, 0);
		piece.ChangeCategory(PIECE_CATEGORY.TIME);
		P.MatchProcessor.DestroyProcess(new Vector2(-1, -1), piece);
		Assert.True(Engine.RunUntil(() => Total() == 1, 60));
		Assert.Equal(PuzzleDataManager.TotalTurn + 8, P.TimeProcessor.TimeLeft);
		Engine.RunFrames(61);
		Assert.Equal(PuzzleDataManager.TotalTurn + 7, P.TimeProcessor.TimeLeft);

		P.ScoreProcessor.ScoreUpByPassiveSkill();
		Assert.Equal(120, P.ScoreProcessor.Score);
		P.CoinProcessor.FinalCoin();
		Assert.Equal(600, P.CoinProcessor.Coin);
	}

	[Fact]
	public void ACutinPlayedOverAnotherEndsItWithItsCallbackAndKeepsItsOwnLength()
	{
		var go = new GameObject("Cutins");
		go.SetActive(false);
		GameObject shuffle = Child(go, "Shuffle"), timeUp = Child(go, "TimeUp");
		var cutins = go.AddComponent<CutinProcess>();
		cutins.CutinObjects = new[] { new CutinProcess.CutinObject { cutin = CutinProcess.CUTIN.SHUFFLE, gameObject = shuffle, duration = 1 },
			new CutinProcess.CutinObject { cutin = CutinProcess.CUTIN.TIMEUP, gameObject = timeUp, duration = 1 } };
		Fill(cutins);
		go.SetActive(true);
		bool first = false, second = false;
		cutins.Play(CutinProcess.CUTIN.SHUFFLE, () => first = true);
		Engine.RunFrames(30);
		cutins.Play(CutinProcess.CUTIN.TIMEUP, () => second = true);
		Assert.True(first);
		Assert.False(shuffle.activeSelf);
		Engine.RunFrames(45);	// past the first one's second
		Assert.True(timeUp.activeSelf);
		Assert.False(second);
		Engine.RunFrames(30);
		Assert.True(second);
		Assert.False(timeUp.activeSelf);
	}

	// ---- helpers ----
	static Piece At(int x, int y) { return PieceUtils.GetObjectFromList(x, y).GetComponent<Piece>(); }
	static void Paint(PIECE_TYPE type, params (int x, int y)[] cells) { foreach (var c in cells) At(c.x, c.y).SetPieceType(type); }
	int Destroyed(PIECE_TYPE type) { return P.MatchProcessor.DestroyedPiecesType[type]; }
	int Total() { return P.MatchProcessor.DestroyedPiecesType.Values.Sum(); }
	static object Get(object o, string name) { return Field(o.GetType(), name).GetValue(o); }
	static FieldInfo Field(Type t, string name) { return t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance); }

	static bool Settled()
	{
		var cells = PieceUtils.GetAllPieces();
		return cells.Count == 49 && cells.All(v => At((int)v.x, (int)v.y).Status == PIECE_STATUS.IDLE && At((int)v.x, (int)v.y).transform.localPosition == (Vector3)v);
	}

	static GameObject Child(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	// As a scene's prefab holds them: each serialized GameObject or Component field gets an object.
	static Component Fill(Component c, int depth = 2)
	{
		for (var t = c.GetType(); depth > 0 && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				var ft = f.FieldType;
				if (f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly) continue;
				if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
				else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft == typeof(GameObject)) f.SetValue(c, Child(Child(c.gameObject, f.Name + "Root"), f.Name));
				else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(MonoBehaviour))
					f.SetValue(c, Fill(Child(Child(c.gameObject, f.Name + "Root"), f.Name).AddComponent(ft), depth - 1));
			}
		return c;
	}

	static object Table<T>(string name)
	{
		var dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "data", "master"))) dir = Path.GetDirectoryName(dir);
		var json = MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(dir, "data", "master", name + ".json")));
		return MasterTableUtil.ParseFromObject(json, typeof(List<T>));
	}
}
