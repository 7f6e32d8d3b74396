/*
 * Referees one race. After a 7.4-second countdown it releases the enemy and the player's clutch,
 * counts race time, and sends buffered speed and gap values to GameManager's road each frame. The
 * first car to reach the race distance decides the result. After the finish it eases the road
 * speed toward 1, asks GameManager to roll the score, and then waits for the gas input to return
 * to the menu.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

public class RaceManager : MonoBehaviour
{
    [Inject] private PlayerCar _playerCar;
    [Inject] private EnemyCar _enemyCar;
    [Inject] private GameManager _gameManager;
    private RaceConfig _currentRaceConfig;
    public UnityEvent<bool> RaceEnded;
    private bool FinishTriggered;

    public string OpponentName;
    /// <summary>
    /// Rises from the first Update, so it reads about 0.4 when the cars are released at 7.4
    /// seconds.
    /// </summary>
    public float RaceTime = -7;
    public float PlayerDistanceOnFin;
    public float OpponentDistanceOnFin;
    public float AvShiftTime;
    private float PlayerSpeedBuffered;
    private float OpponentDistanceBuffered;

    
    async void Start()
    {
        _currentRaceConfig = _gameManager.GetCurrentRaceConfig();
        OpponentName = _currentRaceConfig.RaceName;
        await Awaitable.WaitForSecondsAsync(7.4f);
        _enemyCar.StartRace();
        _playerCar.forcedClutch = false;
    }
    
    
    
    private bool IsReturning;
    private bool TriggeredRollScore;
    public bool RaceEnd;
    void Update()
    {
        // IsReturning is set only after a finish, so gas input returns to the menu only at that
        // point; disabling the component then stops further Updates.
        if (IsReturning && _playerCar._gasPressed)
        {
            _gameManager.PlsDisableRollScore();
            _gameManager.ReturnToMainScreen();
            FinishTriggered = false;
            enabled = false;
        }

        if (!RaceEnd)
        {
            RaceTime += Time.deltaTime;
           
            // The road speed is the speed ratio times 30, so half of max speed gives 15.
            PlayerSpeedBuffered = _playerCar.speed / _playerCar.maxSpeed * 30;
            OpponentDistanceBuffered = _enemyCar.distanceTraveled - _playerCar.distanceTravelled;
        }
        else
        {
            // After the finish, the road speed drifts by 1 per second toward the 0.9–1.1 band;
            // from 15 that takes about 14 seconds, after which it is set to 1 and the score rolls
            // once.
            if (PlayerSpeedBuffered > 1.1f)
            {
                PlayerSpeedBuffered -= Time.deltaTime;
            }
            else if (PlayerSpeedBuffered < 0.9f)
            {
                PlayerSpeedBuffered += Time.deltaTime;
            }
            else if (!TriggeredRollScore)
            {
                TriggeredRollScore = true;
                PlayerSpeedBuffered = 1f;
                _gameManager.RollScore();
            }
            // The gap grows by 20 per second after the finish, so the opponent keeps pulling away
            // on the road.
            OpponentDistanceBuffered += Time.deltaTime * 20;
        }
        _gameManager.UpdateRoad(PlayerSpeedBuffered, OpponentDistanceBuffered);
        
        // IsReturning is set in the same frame that the finish is detected, so the result, the
        // RaceEnded event and the snapshot happen only once.
        if (IsReturning == false)
        {
            // The player is checked first, so if both cars cross in the same frame the player
            // wins.
            if (_playerCar.distanceTravelled >= _currentRaceConfig.raceDistance)
            {
                RaceEnd = true;
                PlayerDistanceOnFin = _playerCar.distanceTravelled;
                OpponentDistanceOnFin = _enemyCar.distanceTraveled;
                AvShiftTime = GetAverageShiftTime();
                RaceEnded.Invoke(true);
                ReturnToMainScreen();
            }
            else if (_enemyCar.distanceTraveled >= _currentRaceConfig.raceDistance)
            {
                RaceEnd = true;
                PlayerDistanceOnFin = _playerCar.distanceTravelled;
                OpponentDistanceOnFin = _enemyCar.distanceTraveled;
                AvShiftTime = GetAverageShiftTime();
                RaceEnded.Invoke(false);
                ReturnToMainScreen();
            }

            // Sends the finish-line cue once, as the player passes 50.8 units before the race
            // distance.
            if (_playerCar.distanceTravelled > _currentRaceConfig.raceDistance - 50.8f && !FinishTriggered)
            {
                FinishTriggered = true;
                _gameManager.SoonFinished();
            }
        
        }
    }

    /// <summary>
    /// Averages the player's recorded shift times; an empty list returns 0 without dividing.
    /// </summary>
    private float GetAverageShiftTime()
    {
        float AvTime = 0;
        for (int i = 0; i < _playerCar.ShiftTime.Count; i++)
        {
            AvTime += _playerCar.ShiftTime[i];
            Debug.Log(_playerCar.ShiftTime[i]);
        }

        if (AvTime != 0)
        {
            AvTime /= _playerCar.ShiftTime.Count;
        }
        else
        {
            AvTime = 0;
        }
        
        Debug.Log(AvTime);
        return AvTime;
    }
    
    private async void ReturnToMainScreen()
    {
        IsReturning = true;
        // Clears the gas flag, so the exit check in Update needs PlayerCar to set it again before
        // returning to the menu.
        _playerCar._gasPressed = false;
    }
    
}
