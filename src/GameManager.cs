/*
 * Coordinates the game across scenes. It keeps the chosen race configs and index, and loads
 * MainMenuScene and RaceScene additively through a preloader that holds each load at 90% until
 * Activate. It relays race, road, terrain and colour changes to listeners through UnityEvents. A
 * race runs StartGame, then InitializeRace, then ActivateRaceScene; ReturnToMainScreen preloads
 * the menu again, activates it and unloads RaceScene.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Zenject;

public class GameManager : MonoBehaviour
{
    public int CurrentRaceID = 0;
    public RaceConfig[] raceConfigs;

    public UnityEvent<float,float> OnRoadUpdate;
    public UnityEvent<int> EnemyCarChanged;

    [Inject] private MusicManager musicManager;
    
    private readonly ScenePreloader _scenePreloader = new ScenePreloader();
    /// <summary>
    /// Tracks one pending load; each Preload replaces _loadOp, so Activate releases only the most
    /// recent scene.
    /// </summary>
    public class ScenePreloader
    {
        private AsyncOperation _loadOp;
        private string _sceneName;
        
        public async Task Preload(string sceneName)
        {
            _sceneName = sceneName;
            _loadOp = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            // While activation is held back, Unity stops reported progress at 0.9, which is why
            // Preload waits for that value rather than 1.
            _loadOp.allowSceneActivation = false;

            // Wait until Unity is ready (scene data in RAM)
            while (_loadOp.progress < 0.9f)
                await Task.Yield();
        }

        public void Activate()
        {
            _loadOp.allowSceneActivation = true;
        }
    }

    /// <summary>
    /// Preloads and shows the menu at startup; nothing else awaits this method.
    /// </summary>
    private async void Awake()
    {
        await _scenePreloader.Preload("MainMenuScene");
        
        _scenePreloader.Activate();
    }



    private void Start()
    {
        RandomSkyboxOffset = UnityEngine.Random.Range(0,360);
    }

    private void Update()
    {
        // The integer Random.Range gives a whole-number offset from 0 to 359, and the rotation
        // then advances 0.1 degree per second, so after 100 seconds it has moved 10 degrees.
        RenderSettings.skybox.SetFloat("_Rotation", RandomSkyboxOffset + Time.time * SkyboxRotationSpeed);
    }


    public void StartGame(RaceConfig[] configs)
    {
        CurrentRaceID = 0;
        raceConfigs = configs;
 
    }

    private float SkyboxRotationSpeed = 0.1f;
    private float RandomSkyboxOffset;
    public UnityEvent StartRace;
    public UnityEvent ResetRaceVisuals;

    public async Task InitializeRace(int raceConfigID)
    {
        if(raceConfigID >= raceConfigs.Length) throw new Exception("Invalid race config ID");
        
        EnemyCarChanged?.Invoke(raceConfigs[raceConfigID].EnemyCarID);
        
        // The index is stored before the await, so RaceScene scripts that call
        // GetCurrentRaceConfig in Start read this race once the scene activates.
        CurrentRaceID = raceConfigID;
        await _scenePreloader.Preload("RaceScene");
        
    }

    public RaceConfig GetCurrentRaceConfig()
    {
        return raceConfigs[CurrentRaceID];
    }

    public void UpdateRoad(float playerSpeed, float opponentDistance)
    {
        OnRoadUpdate?.Invoke(playerSpeed, opponentDistance);
    }

    public async Task ReturnToMainScreen()
    {   
        await _scenePreloader.Preload("MainMenuScene");
        
        musicManager.PlayMenuMusic();
        
        _scenePreloader.Activate();
        // The menu is preloaded before RaceScene is unloaded, so one of the two scenes stays
        // loaded throughout the switch.
        SceneManager.UnloadSceneAsync("RaceScene");
        ResetRaceVisuals?.Invoke();
    }

    public UnityEvent RaceFinishLine;
    public UnityEvent RollTheScore;
    public UnityEvent PlsUnrollTheScore;
    public void SoonFinished()
    {
        RaceFinishLine?.Invoke();
    }

    public void RollScore()
    {
        RollTheScore?.Invoke();
    }

    public void PlsDisableRollScore()
    {
        PlsUnrollTheScore?.Invoke();
    }

    public void ActivateRaceScene()
    {
        // Activate acts on the RaceScene load started by InitializeRace, so this method must run
        // after that load.
        SceneManager.UnloadSceneAsync("MainMenuScene");
        _scenePreloader.Activate();
        musicManager.PlayGameMusic();
        StartRace?.Invoke();
    }


    public UnityEvent<int> ChangePlayerColour;
    public UnityEvent<int> ChangeTerrain;
    


    private int CurrentCarColour = 2;
    public int CurrentTerrain = 0;
    
    public void TerrainChange()
    {
        // Toggles between the two terrains: 0 becomes 1, and 1 becomes 0.
        CurrentTerrain = (CurrentTerrain + 1) % 2;
        ChangeTerrain?.Invoke(CurrentTerrain);
    }

    public void CarColourChange()
    {
        // The index starts at 2 and only grows here, with no wrap, so listeners receive the raw
        // count.
        CurrentCarColour++;
        ChangePlayerColour?.Invoke(CurrentCarColour);
    }


    private Color PlayerColour;
    private Color EnemyColour;
    
    public void SetColourOfPlayerCar(Color Colour)
    {
        PlayerColour = Colour;
    }
    
    public void SetColourOfEnemyCar(Color Colour)
    {
        EnemyColour = Colour;
    }

    public Color YoWhatColourAmI(string Name)
    {
        // Any name other than "Player" gets the enemy colour, and both colours stay at the default
        // Color until their setters run.
        if (Name == "Player")
        {
            return PlayerColour;
        }
        else
        {
            return EnemyColour;
        }

    }

}
