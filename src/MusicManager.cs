/*
 * Plays menu or game music as an intro clip followed by a loop clip, which is scheduled on the
 * audio DSP clock to start the moment the intro ends. On a switch, the outgoing music can carry on
 * through the overlap source from the old track's position and fade out in a coroutine. Start
 * records that source's volume so each switch can restore it before a new fade.
 */
using System.Collections;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    [Header("Sources")]
    [SerializeField] AudioSource StartTrack;
    [SerializeField] AudioSource LoopTrack;
    [SerializeField] AudioSource OverlapTrack;

    [Header("Music")]
    [SerializeField] AudioClip MenuStart;
    [SerializeField] AudioClip MenuLoop;
	[SerializeField] AudioClip MenuFadeout;
    [SerializeField] AudioClip GameStart;
    [SerializeField] AudioClip GameLoop;
	[SerializeField] float Delay = 1f; 
	float OverlapVolume;
	[Header("Debug")]
    [SerializeField] bool Game = false;

    void Start()
    {
	   OverlapVolume = OverlapTrack.volume;
	   SourcePlay(MenuStart, MenuLoop, null);
    }

	public void PlayMenuMusic()
	{
        try{
            // Passing the game loop as the overlap clip lets it fade out under the new menu intro.
            SourcePlay(MenuStart, MenuLoop, GameLoop);
		}catch(System.Exception e){
		Debug.LogException(e);
		}
	}

	public void PlayGameMusic()
	{
		try{
        SourcePlay(GameStart, GameLoop, MenuFadeout);
		}catch(System.Exception e){
			Debug.LogException(e);
		}
	}

	private void SourcePlay(AudioClip _StartClip, AudioClip _LoopClip, AudioClip _OverlapClip)
    {
	   float playDuration;

	   //check how far one track has played, to sync tempo
	   if(StartTrack.isPlaying){
		playDuration = StartTrack.time;
	   }else{
		playDuration = LoopTrack.time;
	   }

        StartTrack.clip = _StartClip;
		//play overlap track if given
		if (_OverlapClip)
        {
            // A fade still running from the last switch stops here, and the full volume comes back.
            StopAllCoroutines();
            OverlapTrack.volume = OverlapVolume;
            OverlapTrack.clip = _OverlapClip;
            OverlapTrack.time = playDuration;
            OverlapTrack.Play();
			StartCoroutine(FadeOut(OverlapTrack, Delay));
        }

        //balance out interval between playing of sounds
        StartTrack.Play();
        // Clip length is sample count over sample rate (352800 samples at 44100 Hz is 8 s), and
        // the loop is scheduled for the intro's remaining time.
        var clipLength = (double)StartTrack.clip.samples / StartTrack.clip.frequency;
        var nextStartTime = AudioSettings.dspTime + (clipLength - StartTrack.time);
        
        LoopTrack.clip = _LoopClip;
        LoopTrack.PlayScheduled(nextStartTime);
    }

    public static IEnumerator FadeOut(AudioSource audioSource, float FadeTime) {
        float startVolume = audioSource.volume;

        while (audioSource.volume > 0) {
            // Each frame removes startVolume × frame time ÷ FadeTime, so the fade takes about
            // FadeTime seconds whatever the starting volume.
            audioSource.volume -= startVolume * Time.deltaTime / FadeTime;
            yield return null;
        }
        audioSource.Stop();
        audioSource.volume = startVolume;
    }
}
