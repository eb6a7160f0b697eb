/*
 * Wraps one AudioSource with a channel type, a per-channel volume and a state value. The source's
 * real volume is the global volume for the type times the channel volume. Play, Stop and Pause
 * only change state, and AudioManager.Update later acts on that state.
 */
using UnityEngine;

public class AudioChannel
{
		private AUDIOCHANNELTYPE _type;
		private AudioSource _source;
		/// <summary>
		/// Starts at 1, so a new channel plays at the full global volume for its type.
		/// </summary>
		private float _volume = 1f;

		public AudioChannel(AUDIOCHANNELTYPE type, AudioSource source)
		{
				_type = type;
				_source = source;
				ResetVolume();
		}

		public AudioClip clip
		{
				get { return _source.clip; }
				set { _source.clip = value; }
		}

		public float volume
		{
				get {
						return _volume;
				}
				set {
						_volume = value;
						ResetVolume ();
				}
		}

		public bool isPlaying
		{
				get { return _source.isPlaying; }
		}

		public AUDIOCHANNELSTATE state
		{
				get; set; 
		}


		/// <summary>
		/// Priority is applied to the source at once, but playback starts only when
		/// AudioManager.Update sees the START state.
		/// </summary>
		public void Play(int _priority = 128)
		{
				_source.priority = _priority;
				state = AUDIOCHANNELSTATE.START;
		}

		public void Stop()
		{
				state = AUDIOCHANNELSTATE.STOP;
		}

		public void Pause()
		{
				state = AUDIOCHANNELSTATE.PAUSE;
		}

		/// <summary>
		/// Writes 0 straight to the source and leaves _volume alone, so unmuting through
		/// ResetVolume restores the earlier level.
		/// </summary>
		public void Mute(bool flag)
		{
				if (flag) {
						_source.volume = 0;
				} else {
						ResetVolume();
				}
		}

		/// <summary>
		/// Example: an EFFECT channel with no saved preference reads 0.9, and with _volume 0.5 the
		/// source gets 0.45; an unknown type gets 0 and stays silent.
		/// </summary>
		public void ResetVolume()
		{
				float globalVolume;
				switch (_type) {
				case AUDIOCHANNELTYPE.STREAM:
						globalVolume = AudioManager.globalStreamVolume;
						break;

				case AUDIOCHANNELTYPE.EFFECT:
						globalVolume = AudioManager.globalEffectVolume;
						break;

				case AUDIOCHANNELTYPE.VOICE:
						globalVolume = AudioManager.globalVoiceVolume;
						break;

				default:
						globalVolume = 0;
						break;
				}

				_source.volume = globalVolume * _volume;
		}

		public AudioSource source {
				get{ return _source;}
		}
}
