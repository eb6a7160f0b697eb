/*
 * Runs the first-run tutorial as a step machine over TUTORIAL_STEP. IsTutorialDone lazily loads
 * the saved step and flags a resume when that step is past NONE. Execute then runs the action for
 * the current step. Many actions call StepUp once their asynchronous work ends, and some chain
 * straight into Execute. Network waits run as coroutines through CoroutineProcessor and retry
 * failed requests. The step is sent to the server with FetchTutorial after the puzzle result and
 * at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialHandler {
	
	const int GACHA_TUTORIAL	 = 0;
	const int PUZZLE_TUTORIAL_1 = 1;
	const int PUZZLE_TUTORIAL_2 = 2;
	const int OTHER_TUTORIAL_START = 7;
	const int OTHER_TUTORIAL_END = 11;

	public enum TUTORIAL_STEP {
		NONE = 0,
		GACHA_POPUP,
		GACHA_RETRY,
		GACHA_RESULT,
		USER_CREATE,
		PUZZLE,
		PUZZLE_RESULT,
		MAIN,
		FINISH,
	}
	TUTORIAL_STEP m_Step;

	bool gachaRetry = false;
	bool resume = false;
	bool mainResume = false;

	public TutorialHandler()
	{
	}

	public TutorialHandler StepUp()
	{
		// Returns this so that calls can chain as StepUp().Execute().
		m_Step = (TUTORIAL_STEP)m_Step + 1;
		return this;
	}

	public TutorialHandler StepDown()
	{
		m_Step = (TUTORIAL_STEP)m_Step - 1;
		return this;
	}

	public bool IsTutorialDone { 
		get {
			// The saved step is read only while m_Step is still NONE. For example, a saved 5
			// (PUZZLE) sets resume and reports not done, while a saved 8 (FINISH) reports done.
			if ( m_Step == TUTORIAL_STEP.NONE) {

				m_Step = (TUTORIAL_STEP)StaticMonoBehaviour<UserDataManager>.instance.Proxy.TutorialSetp;

				if (m_Step > TUTORIAL_STEP.NONE) {
					resume = true;
				}
			}

			return m_Step >= TUTORIAL_STEP.FINISH;
		} 
	}

	public void Execute() {

		switch (m_Step)
		{
		case TUTORIAL_STEP.NONE:
			// NONE advances to GACHA_POPUP and runs that step immediately.
			StepUp().Execute();
			break;

		case TUTORIAL_STEP.GACHA_POPUP:
			// The cache is cleared only before gachaRetry has been set; once GACHA_RETRY has run,
			// the flag stays true.
			if(!gachaRetry)
			{
				// ここでおこなおうとしたgacha削除処理。起動時にやると、初めの判定が正しくできない場合がある。
				CryptographicProtection.DeleteUUIdKey();	// キャッシュ削除
				CryptographicProtection.DeleteUser();		// キャッシュ削除
			}
			OnGachaStart();
			break;

		case TUTORIAL_STEP.GACHA_RETRY:
			// This step only sets the flag; it neither advances the step nor starts any work.
			gachaRetry = true;
			break;

		case TUTORIAL_STEP.GACHA_RESULT:
			OnGachaResult();
			break;

		case TUTORIAL_STEP.USER_CREATE:
			IEnumerator routine = UserCreateRoutine();
			CoroutineProcessor.Start(routine);
			break;

		case TUTORIAL_STEP.PUZZLE:
			// On resume, user data is reloaded first. OnUserCreate then clears resume without
			// stepping and starts the puzzle.
			if (resume) {
				routine = UserCreateRoutine();
				CoroutineProcessor.Start(routine);
			} else {
				PuzzleStart();
			}
			break;

		case TUTORIAL_STEP.PUZZLE_RESULT:
			PuzzleEnd();
			break;

		case TUTORIAL_STEP.MAIN:
			if (mainResume) {
				// OnMain sets mainResume, so running Execute again in MAIN does not repeat the
				// scene change or the pages.
				break;
			}
			routine = OnMain();
			CoroutineProcessor.Start(routine);
			break;

		case TUTORIAL_STEP.FINISH:
			break;
		}
	}

	/**
	 * Setp.1
	 * 初回ガチャ
	 */
	void OnGachaStart () {

		// 初回ガチャデータのフェッチ開始
		HTTPPacket packet = StaticMonoBehaviour<ApiDataManager>.instance.FetchTutorialGachaResult ();

		// 初回ガチャデータのフェッチ待機
		IEnumerator routine = OnTutorialGachaFetch(packet);
		CoroutineProcessor.Start(routine);
	}

	IEnumerator OnTutorialGachaFetch(HTTPPacket packet)
	{
		// Checks once per second while the request is busy. A forced packet ends the routine with
		// no step change. A failed one calls OnGachaStart, which starts a fresh fetch and wait, so
		// retries go on until success or a forced end.
		while (packet.isBusy) {
			yield return new WaitForSeconds(1.0f);
		}
		yield return new WaitForEndOfFrame();

		if (packet.isForced) {
			yield break;
		}

		if (!packet.isSucceeded) {
			OnGachaStart ();
			yield return new WaitForEndOfFrame();
			yield break;
		}

		string json = (string)packet.response;
		GashaFirstResponseParam resParam = APIParamBuilder.MakeResponseParam<GashaFirstResponseParam>(API.GASHA_FIRST);
		resParam.Unpack (json);

		// On success this moves from GACHA_POPUP (1) to GACHA_RETRY (2), and Execute then sets
		// gachaRetry.
		StaticMonoBehaviour<UserDataManager>.instance.Proxy.GachaGroupId = 1;
		SceneDirector.instance.NextScene(Scenes.GACHA_EFFECT, () => UIManager.ConnectionWait(true));
		StepUp().Execute();
	}

	/**
	 * Setp.2
	 * チュートリアルポップアップ
	 */
	void OnGachaResult() {
		// Moves GACHA_RESULT (3) to USER_CREATE (4), and Execute starts UserCreateRoutine.
		StepUp().Execute();
	}

	/**
 	 * Setp.3-4
     * ユーザ作成
     */
	IEnumerator UserCreateRoutine() {

		yield return CoroutineProcessor.Start(UserEssentialData());

		OnUserCreate();
	}

	IEnumerator UserEssentialData() {

		StaticMonoBehaviour<UserDataManager>.instance.LoginUser ();
		while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy) {
			yield return new WaitForSeconds(1.0f);
		}

		HTTPPacket packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserCharacters (false);
		// Keeps refetching the characters until a request succeeds, waiting one second at a time
		// while each request is busy. A forced packet ends the routine without success.
		while (!packet.isSucceeded) {
			while (packet.isBusy) {
				yield return new WaitForSeconds(1);
			}
			yield return new WaitForEndOfFrame();
			if (packet.isForced) {
				yield break;
			}
			if (!packet.isSucceeded) {
				packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserCharacters (false);
			}
		}
    }

	void OnUserCreate() {

		if (!resume) {
			// On a fresh run this moves USER_CREATE (4) to PUZZLE (5). On a resume the saved step
			// is kept and only the flag is cleared.
			StepUp ();
		} else {
			resume = false;
		}
		//「常若」パズルへ進む
		PuzzleStart();
	}

	/**
 	 * Setp.4
	 * チュートリアルパズル
 	 */
	void PuzzleStart(){
		//常若パズル開始
		PuzzleDataManager.PuzzleStart(0, 0, 0);
	}

	/**
 	 * Setp.5
 	 * チュートリアルクエストクリア
 	 */
	void PuzzleEnd() {
		// Moves PUZZLE_RESULT (6) to MAIN (7) and reports 7 to the server.
		StepUp();
		StaticMonoBehaviour<UserDataManager>.instance.FetchTutorial((int)m_Step);
	}

	/**
 	 * Setp.6
 	 * メインメニューへ遷移
 	 */
	IEnumerator OnMain() {


		// On a resume, user data is reloaded before the main scene is requested.
		if (resume) {
			yield return CoroutineProcessor.Start(UserEssentialData ());
		}
		mainResume = true;
        SceneDirector.instance.NextScene(Scenes.MAIN, null);

		// Waits two seconds after requesting the main scene before showing the tutorial pages. The
		// page list places OTHER_TUTORIAL_END (11) between 10 and 19.
		yield return new WaitForSeconds (2.0f);

		List<int> tutorialPages = new List<int>() { 7, 8, 9, 14, 10, OTHER_TUTORIAL_END, 19 };
		PopupTutorial.Show(OnTutorialEnd, tutorialPages.ToArray());
	}

	/** Setp.7
	 * チュートリアル終了処理
	 */
	void OnTutorialEnd() {
		// Moves MAIN (7) to FINISH (8) and reports it, after which IsTutorialDone returns true.
		StepUp();
		StaticMonoBehaviour<UserDataManager>.instance.FetchTutorial((int)m_Step);
	}
}
