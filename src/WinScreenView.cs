/*
 * Fills in and shows the end-of-race screen when the race manager's RaceEnded event fires,
 * covering the result, the opponent, the race time, the finishing gap and the average shift time.
 * A win is recorded in PlayerPrefs under the current race ID. Start clears the screen's animator
 * flag and subscribes to the event.
 */
using System;
using TMPro;
using UnityEngine;
using Zenject;

public class WinScreenView : MonoBehaviour
{
    [Header("Win Screen")]
    [SerializeField] private TextMeshProUGUI ResultText;
    [SerializeField] private TextMeshProUGUI OpponentText;
    [SerializeField] private TextMeshProUGUI RaceTime;
    [SerializeField] private TextMeshProUGUI DistanceLabel;
    [SerializeField] private TextMeshProUGUI DistanceValue;
    [SerializeField] private TextMeshProUGUI AvShift;
    [SerializeField] private string WinText;
    [SerializeField] private string LoseText;
    [Inject] private RaceManager raceManager;
    [Inject] private GameManager _gameManager;
    [Header("Progress Bar")]
    [SerializeField] private Animator ProgressBar;


    void Start()
    {
        GetComponent<Animator>().SetBool("WinScreen", false);
        raceManager.RaceEnded.AddListener(ShowWinScreen);
    }

    public void ShowWinScreen(bool isWin)
	{
		ResultText.text = isWin ? WinText : LoseText;
		if (isWin)
		{
			PlayerPrefs.SetInt("Race" + _gameManager.CurrentRaceID.ToString(), 1);
			Debug.Log("Race" + _gameManager.CurrentRaceID.ToString());
		}

		OpponentText.text = raceManager.OpponentName;
		float raceDuration = raceManager.RaceTime;
		string text = "";
		// Time reads minutes:seconds:milliseconds, with seconds padded to two digits and
		// milliseconds to three, so 65.5 s gives 1:05:500.
		int minutes = (int)Math.Floor(raceDuration / 60f);
		int seconds = (int)Math.Floor(raceDuration - minutes * 60);
		int milliseconds = (int)Math.Floor((raceDuration - minutes * 60 - seconds) * 1000f);
		text += minutes.ToString();
		
		text += ":";
		if (seconds == 0)
		{
			text += "00:";
		}
		else if (seconds < 10)
		{
			text = text + "0" + seconds.ToString();
			text += ":";
		}
		else
		{
			text += seconds.ToString();
			text += ":";
		}

		if (milliseconds == 0)
		{
			text += "000";
		}
		else if (milliseconds >= 100)
		{
			text += milliseconds.ToString();
		}
		else if (milliseconds < 100 && milliseconds >= 10)
		{
			text = text + "0" + milliseconds.ToString();
		}
		else if (milliseconds < 10)
		{
			text = text + "00" + milliseconds.ToString();
		}

		RaceTime.text = text;
		// A positive gap means the player finished ahead; a negative one flips the label and drops
		// the sign.
		float gap = raceManager.PlayerDistanceOnFin - raceManager.OpponentDistanceOnFin;
		if (gap < 0f)
		{
			DistanceLabel.text = "BEHIND BY";
			gap = MathF.Abs(gap);
		}
		else
		{
			DistanceLabel.text = "AHEAD BY";
		}

		// The gap shows fewer decimals as it grows: 12.5 shows as 12.50m, 250.4 as 250.4m and 1500
		// as 1500m.
		if (gap < 100f)
		{
			DistanceValue.text = gap.ToString("0.00") + "m";
		}
		else if (gap < 1000f)
		{
			DistanceValue.text = gap.ToString("0.0") + "m";
		}
		else
		{
			DistanceValue.text = gap.ToString("0") + "m";
		}

		float averageShiftTime = raceManager.AvShiftTime;
		// Above one second the average shows in seconds (1.5 becomes 1.50s); otherwise it shows in
		// milliseconds (0.25 becomes 250ms).
		if (averageShiftTime > 1f)
		{
			AvShift.text = averageShiftTime.ToString("f2") + "s";
		}
		else
		{
			AvShift.text = (averageShiftTime * 1000f).ToString("0") + "ms";
		}

		GetComponent<Animator>().SetBool("WinScreen", true);
		ProgressBar.SetBool("WinScreen", true);
	}
}
