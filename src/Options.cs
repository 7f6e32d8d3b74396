/*
 * Keeps three mixer volumes in step with three sliders, each stored in PlayerPrefs as a linear 0–1
 * value and sent to the mixer in decibels. Start restores the saved values to both mixer and
 * sliders, and each change handler updates the label, the mixer and the saved value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Zenject;

public class Options : MonoBehaviour
{
	[SerializeField] AudioMixer Mixer;
	//Master, Music, SFX
	[SerializeField] TextMeshProUGUI MasterText;
	[SerializeField] Slider MasterSlider;
	[SerializeField] TextMeshProUGUI MusicText;
	[SerializeField] Slider MusicSlider;
	[SerializeField] TextMeshProUGUI SFXText;
	[SerializeField] Slider SFXSlider;

	void Start()
	{
		// 20 × log10 turns the linear value into decibels: 1 gives 0 dB, 0.5 about −6 dB and 0.1
		// gives −20 dB, so the default of 1 means full volume.
		Mixer.SetFloat("MasterVol", Mathf.Log10(PlayerPrefs.GetFloat("MasterVol", 1))*20f);
		MasterSlider.value = PlayerPrefs.GetFloat("MasterVol", 1);
		Mixer.SetFloat("MusicVol", Mathf.Log10(PlayerPrefs.GetFloat("MusicVol",1))*20f);
		MusicSlider.value = PlayerPrefs.GetFloat("MusicVol", 1);
		Mixer.SetFloat("SFXVol", Mathf.Log10(PlayerPrefs.GetFloat("SFXVol", 1))*20f);
		SFXSlider.value = PlayerPrefs.GetFloat("SFXVol", 1);
	}

	public void OnMasterChange(float Value)
	{
		MasterText.SetText(Mathf.Round(Value*100) + "%");
		Mixer.SetFloat("MasterVol", Mathf.Log10(Value)*20);
		PlayerPrefs.SetFloat("MasterVol", Value);
		PlayerPrefs.Save();
	}

	public void OnMusicChange(float Value)
	{
		MusicText.SetText(Mathf.Round(Value*100) + "%");
		Mixer.SetFloat("MusicVol", Mathf.Log10(Value)*20);
		PlayerPrefs.SetFloat("MusicVol", Value);
		PlayerPrefs.Save();
	}
	

	public void OnSFXChange(float Value)
	{
		SFXText.SetText(Mathf.Round(Value*100) + "%");
		Mixer.SetFloat("SFXVol", Mathf.Log10(Value)*20);
		PlayerPrefs.SetFloat("SFXVol", Value);
		PlayerPrefs.Save();
	}
}
