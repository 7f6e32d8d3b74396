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
        // Hides the screen at start; the listener shows it when RaceEnded fires.
        GetComponent<Animator>().SetBool("WinScreen", false);
        raceManager.RaceEnded.AddListener(ShowWinScreen);
    }

    public void ShowWinScreen(bool isWin)
	{
		ResultText.text = isWin ? WinText : LoseText;
		if (isWin)
		{
			// Records the win per race ID under the "Race" + ID key.
			PlayerPrefs.SetInt("Race" + _gameManager.CurrentRaceID.ToString(), 1);
			Debug.Log("Race" + _gameManager.CurrentRaceID.ToString());
		}

		OpponentText.text = raceManager.OpponentName;
		float raceDuration = raceManager.RaceTime;
		string text = "";
		// Splits seconds into minutes, seconds and milliseconds, e.g. 75.25 gives 1, 15 and 250,
		// shown as "1:15:250".
		int num = (int)Math.Floor(raceDuration / 60f);
		int num2 = (int)Math.Floor(raceDuration - (float)(num * 60));
		int num3 = (int)Math.Floor((raceDuration - (float)(num * 60) - (float)num2) * 1000f);
		text += num.ToString();
		
		text += ":";
		if (num2 == 0)
		{
			text += "00:";
		}
		else if (num2 < 10)
		{
			text = text + "0" + num2.ToString();
			text += ":";
		}
		else
		{
			text += num2.ToString();
			text += ":";
		}

		if (num3 == 0)
		{
			text += "000";
		}
		else if (num3 >= 100)
		{
			text += num3.ToString();
		}
		else if (num3 < 100 && num3 >= 10)
		{
			text = text + "0" + num3.ToString();
		}
		else if (num3 < 10)
		{
			text = text + "00" + num3.ToString();
		}

		RaceTime.text = text;
		// A negative gap means the player finished behind; the sign sets the label and the
		// magnitude is shown.
		float num4 = raceManager.PlayerDistanceOnFin - raceManager.OpponentDistanceOnFin;
		if (num4 < 0f)
		{
			DistanceLabel.text = "BEHIND BY";
			num4 = System.MathF.Abs(num4);
		}
		else
		{
			DistanceLabel.text = "AHEAD BY";
		}

		// Decimals shrink as the gap grows: below 100 m two places, below 1000 m one, else none.
		if (num4 < 100f)
		{
			DistanceValue.text = num4.ToString("0.00") + "m";
		}
		else if (num4 < 1000f)
		{
			DistanceValue.text = num4.ToString("0.0") + "m";
		}
		else
		{
			DistanceValue.text = num4.ToString("0") + "m";
		}

		float num5 = raceManager.AvShiftTime;
		// Values over one second show as seconds, anything else as milliseconds, e.g. 0.45 gives
		// "450ms".
		if (num5 > 1f)
		{
			AvShift.text = num5.ToString("f2") + "s";
		}
		else
		{
			AvShift.text = (num5 * 1000f).ToString("0") + "ms";
		}

		GetComponent<Animator>().SetBool("WinScreen", true);
		ProgressBar.SetBool("WinScreen", true);
	}
}
