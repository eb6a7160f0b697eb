using UnityEngine;
using UnityEngine.UI;

public class SoundSettingWidget : UIWidget
{

	/// <summary>
	/// The BGM.
	/// </summary>
	[SerializeField]
	Slider m_BGM;

	/// <summary>
	/// The SF.
	/// </summary>
	[SerializeField]
	Slider m_SFX;

	/// <summary>
	/// The VFX.
	/// </summary>
	[SerializeField]
	Slider m_VFX;


  /// <summary>
  /// Sliders take the stored volumes before any change callback can write them back.
  /// </summary>
  private void Awake()
  {
    m_BGM.value = AudioManager.globalStreamVolume;
    m_SFX.value = AudioManager.globalEffectVolume;
    m_VFX.value = AudioManager.globalVoiceVolume;
  }

  /// <summary>
	/// BGMs the change.
	/// </summary>
	/// <param name="val">_ new value.</param>
	public void OnBGMChange( float val )
	{
		// Reads the slider rather than val; both hold the same new value when wired to
		// onValueChanged.
		AudioManager.globalStreamVolume = m_BGM.value;
	}

	/// <summary>
	/// Ses the change.
	/// </summary>
	/// <param name="val">_ new value.</param>
	public void OnSFXChange( float val )
	{
		AudioManager.globalEffectVolume = m_SFX.value;
	}

	public void OnVFXChange( float val )
	{
		AudioManager.globalVoiceVolume = m_VFX.value;
	}

}
