/*
 * Singleton audio player that lives across scenes once Create has run. Awake builds two looping
 * stream channels, sixteen effect channels and four voice channels. Start registers clips from
 * Resources/Sound/INIT, starts the main BGM, then waits for master data and requests the "bgm" and
 * "se" clip sets. Play calls look a clip up by name in _clipTable, take an EMPTY channel and set
 * its state. Update then drives each channel's state machine once per frame. Global volumes are
 * kept in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class AudioManager : MonoBehaviour
{
		private const float MAX_VOLUME = 1f;

		private const string STREAM = "BGM";
		private const string SFX = "SFX";
		private const string VOICE = "VFX";

		/// <summary>
		/// Set only by Create; every static entry point returns early while it is null.
		/// </summary>
		public static AudioManager instance;
		/// <summary>
		/// Static, so once it is true, Start and Reload skip loading even on a new instance.
		/// </summary>
		private static bool m_Loaded = false;

		/// <summary>
		/// Each holds the last channel started by PlayEffectAndCloseBefore for its group, so the
		/// next call in that group can stop it first.
		/// </summary>
		private AudioChannel
				audioChannel_PieceDestroy,
				audioChannel_COMB,
				audioChannel_REACH,
				audioChannel_HINPUT;

		private Dictionary<Coroutine, OnLoadCompleted> _loadCompleteCallbacks = new Dictionary<Coroutine, OnLoadCompleted>();
		/// <summary>
		/// Keys compare without case under the current culture, so "se_001" and "SE_001" are the
		/// same entry.
		/// </summary>
		private Dictionary<string, AudioClip> _clipTable = new Dictionary<string, AudioClip> (StringComparer.CurrentCultureIgnoreCase);

		private AudioChannel[] _streamChannels = new AudioChannel[2];
		private AudioChannel[] _effectChannels = new AudioChannel[16];
		private AudioChannel[] _voiceChannels = new AudioChannel[4];

		private float _globalStreamVolume = 0.5f;
		private float _globalEffectVolume = 1f;

		private float _globalVoiceVolume = MAX_VOLUME;

		public float VoiceVolumeInPuzzle = 2f;

		public static bool Loaded {
				get { return m_Loaded; }
				set { m_Loaded = value; }
		}

		float bgmFadeoutTime = 0.5f;
		float bgmFadeinTime = 0.5f;

		List<string> initClipNames = new List<string>();
		List<string> vfxClipNames = new List<string>();

	/// <summary>
	/// Falls back to 0.75 when nothing is saved. The setter saves the value first, then reapplies
	/// volume to every stream channel so the change is heard at once; ResetVolume reads this
	/// getter, not the instance field.
	/// </summary>
	public static float globalStreamVolume
	{
		get { return PlayerPrefs.HasKey (STREAM) ? PlayerPrefs.GetFloat (STREAM) : 0.75f; }

		set {
			PlayerPrefs.SetFloat (STREAM, value);
			PlayerPrefs.Save ();
			if (instance == null) {
				return;
			}
			instance._globalStreamVolume = value;
			foreach (AudioChannel audioChannel in instance._streamChannels) {
				audioChannel.ResetVolume ();
			}
		}
	}

		/// <summary>
		/// Same pattern for effects, with a default of 0.9.
		/// </summary>
		public static float globalEffectVolume
		{
				get { return PlayerPrefs.HasKey(SFX) ? PlayerPrefs.GetFloat(SFX) : 0.9f; }

				set {
						PlayerPrefs.SetFloat(SFX, value);
						PlayerPrefs.Save();
						if (instance == null) {
								return;
						}
						instance._globalEffectVolume = value;
						foreach (var audioChannel in instance._effectChannels) {
								audioChannel.ResetVolume();
						}
				}
		}

		/// <summary>
		/// Same pattern for voices, with a default of MAX_VOLUME.
		/// </summary>
		public static float globalVoiceVolume
		{
				get { return PlayerPrefs.HasKey(VOICE) ? PlayerPrefs.GetFloat(VOICE) : MAX_VOLUME; }

				set {
						PlayerPrefs.SetFloat(VOICE, value);
						PlayerPrefs.Save();
						if (instance == null) {
								return;
						}
						instance._globalVoiceVolume = value;
						foreach (var audioChannel in instance._voiceChannels) {
								audioChannel.ResetVolume();
						}
				}
		}

		/// <summary>
		/// Must run before the static API does anything; DontDestroyOnLoad keeps the object and its
		/// channels when scenes change.
		/// </summary>
		public static void Create()
		{
				GameObject dmObject = new GameObject("AudioManager");
				instance = dmObject.AddComponent<AudioManager>();
				DontDestroyOnLoad(dmObject);
		}

	/// <summary>
	/// Adds the listener and one AudioSource per channel to this object; only stream sources loop.
	/// </summary>
	private void Awake ()
	{
		gameObject.AddComponent <AudioListener> ();
		for (int channelIndex = 0; channelIndex < _streamChannels.Length; ++channelIndex) {
			AudioSource source = gameObject.AddComponent <AudioSource> ();
			source.loop = true;
			_streamChannels [channelIndex] = new AudioChannel (AUDIOCHANNELTYPE.STREAM, source);
		}

		for (int channelIndex = 0; channelIndex < _effectChannels.Length; ++channelIndex) {
			AudioSource source = gameObject.AddComponent <AudioSource> ();
			_effectChannels [channelIndex] = new AudioChannel (AUDIOCHANNELTYPE.EFFECT, source);
		}

		for (int channelIndex = 0; channelIndex < _voiceChannels.Length; ++channelIndex) {
			AudioSource source = gameObject.AddComponent <AudioSource> ();
			_voiceChannels [channelIndex] = new AudioChannel (AUDIOCHANNELTYPE.VOICE, source);
		}

	}
	/// <summary>
	/// Drops and unloads every clip that did not come from the INIT folder, then requests the
	/// bundle clips again; it does nothing once Loaded is true.
	/// </summary>
	public void Reload ()
	{
		if (Loaded) {
			return;
		}
		List<string> keys = _clipTable.Keys.ToList ();
		foreach (var key in keys) {
			if (!initClipNames.Contains (key)) {
				RemoveClipInternal (key);
			}
		}
		StartCoroutine (LoadAllBUNDLEClips ());
	}

	public IEnumerator Start ()
	{
		if (Loaded) {
			yield break;
		}

		AudioClip[] initSounds = Resources.LoadAll<AudioClip> ("Sound/INIT/");
		foreach (var item in initSounds) {
			// Recording INIT names lets Reload keep these clips.
			initClipNames.Add (item.name);
			OnAssetLoaded (item.name, item);
		}
		yield return new WaitForEndOfFrame ();
		//BUNDLEロード前でも最初だけはBGM流しておく
		PlayStream (0, AudioConstants.BGM (BGM.MAIN));

		StartCoroutine (LoadAllBUNDLEClips ());
	}

	IEnumerator LoadAllBUNDLEClips ()
	{
		while (!StaticMonoBehaviour<MasterDataManager>.instance.IsReady) {
			// Polls once a second until master data reports ready.
			yield return new WaitForSeconds (1.0f);
		}
		//SEとBGMをロード
		ResourceManager rm = StaticMonoBehaviour<ResourceManager>.instance;
		rm.LoadClips ("bgm", LoadClips);
		yield return new WaitForEndOfFrame ();
		rm.LoadClips ("se", LoadClips);
		yield return new WaitForEndOfFrame ();

		Loaded = true;
	}

	void LoadClips (AudioClip[] clips)
	{
		foreach (var clip in clips) {
			OnAssetLoaded (clip.name, clip);
		}
	}

	/// <summary>
	/// Load callback for voice clips: it records the name for UnloadVFXClips, registers the clip
	/// and plays it at pitch 1.
	/// </summary>
	void LoadVFXClip (AudioClip clip)
	{
		vfxClipNames.Add (clip.name);
		OnAssetLoaded (clip.name, clip);
		PlayVoiceInternal (clip.name, 1f);
	}

	/// <summary>
	/// Returns the first EMPTY channel in array order, or null when all are busy; callers then give
	/// up without playing.
	/// </summary>
	AudioChannel GetEmptyChannel (AudioChannel[] channels)
	{
		foreach (var acs in channels) {
			if (acs.state == AUDIOCHANNELSTATE.EMPTY) {
				return acs;
			}
		}
		return null;
	}

	/// <summary>
	/// An empty name, such as a muted SE, returns null before lookup.
	/// </summary>
	AudioChannel PlayEffectInternal (string soundName, float pitch, int _priority = 128)
	{

		if (soundName == string.Empty)
			return null;
		
		AudioClip clip;
		if (!_clipTable.TryGetValue (soundName, out clip)) {
			Debug.Log ("PlayEffectInternal() : name '" + soundName + "' not exist ...");
			return null;
		}

		var channel2 = GetEmptyChannel (_effectChannels);
		if (channel2 == null) {
			return null;
		}		
		channel2.clip = clip;
		channel2.source.pitch = pitch;
		// The channel volume is set to the global effect volume, and ResetVolume multiplies by it
		// again, so 0.9 gives a source volume of 0.81.
		channel2.volume = globalEffectVolume;
		channel2.Play (_priority);
		return channel2; 
	}

	/// <summary>
	/// Returns null when the clip is unknown or already playing on that channel. Otherwise the
	/// volume is set to p times 1 on each AutoTimer update and to 1 at the end, and playback begins
	/// on the next Update through START.
	/// </summary>
	AudioChannel PlayStreamInternal (int channelIndex, string soundName)
	{

		AudioClip clip;
		if (!_clipTable.TryGetValue (soundName, out clip)) {
			return null;
		}

		// channelIndex must be 0 or 1; any other value throws IndexOutOfRangeException.
		AudioChannel channel = _streamChannels [channelIndex];
		if (channel.isPlaying && channel.clip.name == soundName) {
			return null;
		}

		channel.clip = clip;
		float target_volume = 1f;

		StaticMonoBehaviour<AutoTimer>.instance.AddUpdate (bgmFadeinTime, (float p) => {
			channel.volume = (p * target_volume);
		}, () => {
			channel.volume = target_volume;
		});

		channel.state = AUDIOCHANNELSTATE.START;
		return channel; 
	}

	AudioChannel PlayVoiceInternal (string soundName, float pitch)
	{
		//ClipNameからファイルを探して無ければそのコードを消す
		if (!instance.PrepareVFXByClipName (soundName)) {
			return null;
		}

		AudioClip clip;
		if (!_clipTable.TryGetValue (soundName, out clip)) {
			return null;
		}

		var channel = GetEmptyChannel (_voiceChannels);
		if (channel == null) {
			return null;
		}
		channel.clip = clip;
		channel.source.pitch = pitch;
		channel.volume = globalVoiceVolume;
		channel.Play ();
		return channel; 
	}

	/// <summary>
	/// With no clip, the callback runs at once. Otherwise the volume falls linearly from its
	/// current value over bgmFadeinTime; for example, 0.8 at p = 0.5 becomes 0.4.
	/// </summary>
	void StopStreamInternal (int channelIndex, NoParameterDel onFadeoutOver)
	{
		AudioChannel channel = _streamChannels [channelIndex];
		if (channel.clip == null) {
			if (onFadeoutOver != null) {
				onFadeoutOver ();
			}
			return;
		}
		float target_volume = 0;
		float now_volume = channel.volume;
		if (now_volume <= 0) { 
			now_volume = 0;
		}

		StaticMonoBehaviour<AutoTimer>.instance.AddUpdate (bgmFadeinTime, (float p) => {
			channel.volume = (now_volume - now_volume * p);
		}, () => {
			channel.volume = target_volume;
			channel.state = AUDIOCHANNELSTATE.STOP;

			// 必ずupdateを実行させて状態を反映させてから終了
			Update();
			if (onFadeoutOver != null) {
				onFadeoutOver ();
			}
		});
	}

	/// <summary>
	/// Makes one transition per channel per frame: PAUSE pauses and waits, START plays, PLAYING
	/// becomes STOP when the source ends, and STOP stops the source, frees the channel and clears
	/// its clip. Only the state set last before this runs counts, so a Play followed by a Stop in
	/// the same frame never sounds.
	/// </summary>
	void Update ()
	{
            AudioChannel[][] channels = { _streamChannels, _effectChannels, _voiceChannels };
		foreach (AudioChannel[] audioChannels in channels) {
			foreach (var audioChannel in audioChannels) {
				switch (audioChannel.state) {
				case AUDIOCHANNELSTATE.EMPTY:
				case AUDIOCHANNELSTATE.WAIT:
					break;
				case AUDIOCHANNELSTATE.PAUSE:
					audioChannel.source.Pause ();
					audioChannel.state = AUDIOCHANNELSTATE.WAIT;
					break;
				case AUDIOCHANNELSTATE.START:
					audioChannel.source.Play ();
					audioChannel.state = AUDIOCHANNELSTATE.PLAYING;
					break;
				case AUDIOCHANNELSTATE.PLAYING:
					if (!audioChannel.isPlaying) {
						audioChannel.state = AUDIOCHANNELSTATE.STOP;
					}
					break;
				case AUDIOCHANNELSTATE.STOP:
					audioChannel.source.Stop ();
					audioChannel.state = AUDIOCHANNELSTATE.EMPTY;
					audioChannel.clip = null;
					break;
				}
			}
		}

		// Finished keys are collected and removed after the loop because a dictionary cannot
		// change while it is being enumerated.
		var removed = new List<Coroutine> ();
		foreach (var load in _loadCompleteCallbacks) {
			if (CoroutineProcessor.IsFinished (load.Key)) {
				load.Value.Invoke ();
				removed.Add (load.Key);
			}
		}

		foreach (var key in removed) {
			_loadCompleteCallbacks.Remove (key);
		}

	}

	/// <summary>
	/// Registers only AudioClip assets and ignores a null name.
	/// </summary>
	private void OnAssetLoaded (string assetName, UnityEngine.Object asset)
	{
		if (assetName == null) {
			return;
		}

		Type assetType = asset.GetType ();

		if (assetType == typeof(AudioClip)) {
			AddClipInternal (assetName, (AudioClip)asset);
		}
	}

	private void OnAssetUnloaded (string assetName)
	{
		if (assetName == null) {
			return;
		}
		RemoveClipInternal (assetName);
	}

	/// <summary>
	/// The first clip under a name wins; later clips with the same name are ignored.
	/// </summary>
	private void AddClipInternal (string clipName, AudioClip clip)
	{
		AudioClip clipTemp;
		if (_clipTable.TryGetValue (clipName, out clipTemp)) {
			return;
		}
		_clipTable.Add (clipName, clip);
	}

	/// <summary>
	/// Entries holding null are left in place; others are removed and passed to
	/// Resources.UnloadAsset.
	/// </summary>
	private void RemoveClipInternal (string clipName)
	{
		if (!_clipTable.ContainsKey (clipName)) {
			return;
		}
		if (_clipTable [clipName] == null) {
			return;
		}
		var clip = _clipTable [clipName];
		_clipTable.Remove (clipName);

		Resources.UnloadAsset(clip);
	}

	/*外部から使うメソッド*/
	public static AudioChannel PlayEffect (string clipName, float pitch = 1f, int _priority = 128)
	{
		if (instance == null) {
			return null;
		}
		return instance.PlayEffectInternal (clipName, pitch, _priority);
	}

	/// <summary>
	/// Works only in the puzzle scene. REACH, HINPUT and COMBO_ONE each keep their own channel, and
	/// every other SE shares the COMB channel, so those SEs cut each other off. Stop only marks the
	/// old channel, so the new sound takes a different EMPTY channel.
	/// </summary>
	public static void PlayEffectAndCloseBefore (SE se, float pitch = 1f)
	{
		if (instance == null || SceneDirector.instance.NowScene != Scenes.PUZZLEGAME) {
			return;
		}
		var seName = AudioConstants.SE (se);

		switch (se) {
		case SE.REACH:
			if (instance.audioChannel_REACH != null) {
				instance.audioChannel_REACH.Stop ();
			}
			instance.audioChannel_REACH = instance.PlayEffectInternal (seName, pitch);
			break;

		case SE.HINPUT:
			if (instance.audioChannel_HINPUT != null) {
				instance.audioChannel_HINPUT.Stop ();
			}
			instance.audioChannel_HINPUT = instance.PlayEffectInternal (seName, pitch);
			break;

		case SE.COMBO_ONE:
			if (instance.audioChannel_PieceDestroy != null) {
				instance.audioChannel_PieceDestroy.Stop ();
			}
			instance.audioChannel_PieceDestroy = instance.PlayEffectInternal (seName, pitch);
			break;
		default :
				if (instance.audioChannel_COMB != null) {
					instance.audioChannel_COMB.Stop ();
				}
				instance.audioChannel_COMB = instance.PlayEffectInternal (seName, pitch);
            break;
		}
	}

	public static AudioChannel PlayVoice (string clipName, float pitch = 1f)
	{
		if (instance == null) {
			return null;
		}
		return instance.PlayVoiceInternal (clipName, pitch);
	}

	public static AudioChannel PlayStream (int channelIndex, string clipName)
	{
		if (instance == null) {
			return null;
		}
		return instance.PlayStreamInternal (channelIndex, clipName);
	}

	public static void StopStream (int channelIndex, NoParameterDel onFadeoutOver = null)
	{
		if (instance == null) {
			return;
		}
		instance.StopStreamInternal (channelIndex, onFadeoutOver);
	}

	public static AudioChannel GetStreamChannel (int channelIndex)
	{
		if (instance == null) {
			return null;
		}
		return instance._streamChannels [channelIndex];
	}

	public static void AddClip (string clipName, AudioClip clip)
	{
		if (instance == null) {
			return;
		}
		instance.AddClipInternal (clipName, clip);
	}

	public static void RemoveClip (string clipName)
	{
		if (instance == null) {
			return;
		}
		instance.RemoveClipInternal (clipName);
	}

	/// <summary>
	/// count is clamped to 1–5, and one play starts now; for example, count 8 gives five plays, one
	/// immediate and four run by the coroutine on mono every intervalTime seconds.
	/// </summary>
	public static void PlayEffect (int count, string clipName, float intervalTime, MonoBehaviour mono, float pitch = 1f)
	{
		if (instance == null || count <= 0) {
			return;
		}

		if (count > 5) {
			count = 5;
		}

		var ac = PlayEffect (clipName);
		count--;
		if (count > 0) {
			mono.StartCoroutine (PlayContinuous (ac, count, clipName, intervalTime, pitch));
		}
	}

	/// <summary>
	/// Each repeat stops the previous channel before starting the next.
	/// </summary>
	static IEnumerator PlayContinuous (AudioChannel ac, int count, string clipName, float intervalTime, float pitch = 1f)
	{
		for (int i = 0; i < count; i++) {
			yield return new WaitForSeconds (intervalTime);
			if (ac != null) {
				ac.Stop ();
			}
			ac = PlayEffect (clipName, pitch);
		}
	}

	// ====================================================================

	public bool IsVoiceLoaded(string voiceName) {
		return _clipTable.ContainsKey (voiceName);
	}

	/// <summary>
	/// True means "go ahead and look the clip up": the clip is loaded, there is no instance, or the
	/// second '_' segment is not a valid voice control id. False covers an empty name, fewer than
	/// two segments, or a load just started. For example, "VFX_12_03_01" checks "12".
	/// </summary>
	public bool PrepareVFXByClipName(string clipName){
		if (string.IsNullOrEmpty(clipName)) {
			return false;
		}
		if (instance == null) {
			return true;
		}
		if (instance.IsVoiceLoaded (clipName)) {
			return true;
		}						
		var mr = StaticMonoBehaviour<MasterDataManager>.instance;
		string[] names = clipName.Split('_');
		if(names.Length < 2){
			return false;
		}

		if(!mr.IsControlIdValidVFX(names[1])){
			return true;
		}

		ResourceManager rm = StaticMonoBehaviour<ResourceManager>.instance;
		Action<AudioClip> act = instance.LoadVFXClip;
		rm.LoadClip (clipName, "vfx", act);

		return false;
	}

	public static void RemoveVFXs()
	{
		if (instance == null) {
			return;
		}
		instance.UnloadVFXClips ();
	}

	/// <summary>
	/// Unloads every clip that came through LoadVFXClip and forgets their names; INIT and bundle
	/// clips stay.
	/// </summary>
	public void UnloadVFXClips ()
	{
		foreach (string name in vfxClipNames) {
			RemoveClipInternal (name);
		}
		vfxClipNames.Clear ();
	}

}
