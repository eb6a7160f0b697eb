/*
 * Builds clip-name strings from enums and numbers. These names are the keys that AudioManager uses
 * to look up clips: SE numbers are padded to three digits, BGM numbers to two, and title voices
 * use a two-digit index. Global voices use three two-digit fields. The title voice index is chosen
 * at random from ranges that depend on the date, taken from the server when it has supplied one.
 */
using System;
using System.Linq;

public class AudioConstants
{
		private const string SE_PREFIX = "SE_";
		private const string BGM_PREFIX = "BGM_";
		private const string TITLE_PREFIX = "VFX_title_";
		private const string CharaTap_PREFIX = "VFX_";
		private const string GLOBAL_VOICE_FORMAT = "VFX_{0:D2}_{1:D2}_{2:D2}";

		/// <summary>
		/// SE values in this array map to an empty name, which PlayEffectInternal treats as nothing
		/// to play.
		/// </summary>
		private static int[] m_MuteSEArray = { 0, 21, 24, 26 };

		public static string SE(SE se){
			if(m_MuteSEArray.Contains((int)se)){
				return string.Empty;
			}
			// For example, an SE with value 5 becomes "SE_005".
			return SE_PREFIX + ((int)se).ToString("d3");
		}

		public static string BGM(BGM bgm)
		{
				// A value of 3 gives "BGM_03"; PUZZLE and TIMEOUT also get "_3" appended while
				// PuzzleDataManager.AdventData is set.
				string bgmName = BGM_PREFIX + ((int) bgm).ToString("d2");
				if (bgm == global::BGM.PUZZLE || bgm == global::BGM.TIMEOUT) {
						if (PuzzleDataManager.AdventData != null) {
								bgmName = bgmName + "_" + 3;
						}
				}
				return bgmName;
		}

		/// <summary>
		/// Stays at index 1 unless a user exists. Random.Range on ints excludes the upper bound, so
		/// the picks are 11–15 from December 12 15:00 to December 26 00:00, 16–20 from January 1
		/// until January 6, and 1–10 otherwise.
		/// </summary>
		public static string TitleVFX()
		{
				// タイトル
				int index = 1;

				// ゲーム起動時時刻のアニメーションを表示させる
			if (CryptographicProtection.IsUserCreated ()) {
								System.DateTime now = System.DateTime.Now;
								Debug.Log ("***** now (mobile time) : " + now);

								// A non-empty server time replaces the device clock; ParseExact
								// throws FormatException if the string does not match "yyyy-MM-dd
								// HH:mm:ss".
								if (StaticMonoBehaviour<UserDataManager>.instance.Proxy.DateTimeFromServer != null && StaticMonoBehaviour<UserDataManager>.instance.Proxy.DateTimeFromServer != String.Empty) {
										now = System.DateTime.ParseExact (StaticMonoBehaviour<UserDataManager>.instance.Proxy.DateTimeFromServer, "yyyy-MM-dd HH:mm:ss", null);
										Debug.Log ("***** server time : " + StaticMonoBehaviour<UserDataManager>.instance.Proxy.DateTimeFromServer);
										Debug.Log ("***** server time (DateTime) : " + now);
								}
				
								Debug.Log ("***** now : " + now);

								// サンタ
								if (new System.DateTime (now.Year, 12, 12, 15, 0, 0) <= now &&
												now <= new System.DateTime (now.Year, 12, 26, 0, 0, 0)) {
										index = UnityEngine.Random.Range (11, 16);
								} else if (new System.DateTime (now.Year, 1, 1, 0, 0, 0) <= now
										   && now < new System.DateTime (now.Year, 1, 6, 0, 0, 0)) {
										index = UnityEngine.Random.Range (16, 21);
								} else {
										index = UnityEngine.Random.Range (index, 11);
								}
						}

				return TitleVFX (index);
		}

		public static string TitleVFX(int index)
		{
		return TITLE_PREFIX + index.ToString("d2");
		}

		public static string GlobalVFX(GlobalVFXParam param)
		{
			return GlobalVFX (param.ControlId, param.Rarity, param.Spot);
		}

		public static string GlobalVFX (int controlId, VOICE_RARITY rarity, VOICE_SPOT spot)
		{
				// Example: controlId 12, rarity 3, spot 1 give "VFX_12_03_01".
				return String.Format(GLOBAL_VOICE_FORMAT, controlId, (int) rarity, (int) spot);
		}
}
