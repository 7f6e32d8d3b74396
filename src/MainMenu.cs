/*
 * Runs the main menu. It restores the terrain, colour and per-race win flags from PlayerPrefs, and
 * lets the player browse race presets whose stats are shown as eased fill bars. One right-hand
 * panel switches among the start, options and help windows, and the button handlers share
 * BlockButtons as a 250 ms lock so animator transitions do not overlap. Confirming a race hands
 * the configs to GameManager and starts loading RaceScene. The camera then blends toward its
 * target for five seconds before the race scene is activated.
 */
using System;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class MainMenu : MonoBehaviour
{
    [Inject] private RacePresets _racePresets;
    [Inject] private GameManager _gameManager;

    [SerializeField] private Camera _camera;
    /// <summary>
    /// Captured in Start; this is the centre of the idle camera bob and is never updated
    /// afterwards.
    /// </summary>
    private Vector3 _cameraPosition;
    [SerializeField] private Vector3 _cameraTarget;
    [SerializeField] private Vector3 _rotationTarget;
    
    private bool _moveToGameCamera;
    private float _moveStartTime;
    [SerializeField] private Animator _animator;
    private bool BlockButtons;
    /// <summary>
    /// Index into _racePresets.configs; it is also the suffix of the "Race" PlayerPrefs key that
    /// records a win for that race.
    /// </summary>
    private int SelectedRaceID;
    
    [SerializeField] private TextMeshProUGUI selectRaceText;
    
    [SerializeField] private Image GraphDist;
    /// <summary>
    /// Target fill fraction for the distance bar; a raceDistance of 2000 with MaxDist 4000 gives
    /// 0.5.
    /// </summary>
    private float GraphTargDist;
    [SerializeField] private float MaxDist = 4000;
    
    [SerializeField] private Image GraphSped;
    private float GraphTargSped;
    [SerializeField] private float MaxSped = 8;
    
    [SerializeField] private Image GraphGear;
    private float GraphTargGear;
    [SerializeField] private float MaxGear = 11;
    
    
    [Header("Menu Windows")]
    [SerializeField] private GameObject StartWindow;
    [SerializeField] private GameObject OptionsWindow;
    [SerializeField] private GameObject HelpWindow;
    
    //Animation States
    private static readonly int LeftPanel = Animator.StringToHash("LeftPanel");
    private static readonly int RightPanel = Animator.StringToHash("RightPanel");

    [Header("Confirm Button Versions")]
    [SerializeField] private GameObject SingleConf;
    [SerializeField] private GameObject DoubleConf;
    [SerializeField] private GameObject TripleConf;

    [Header("SpecialButtons")] 
    [SerializeField] private GameObject TerrainButton;
    [SerializeField] private GameObject TerrainButton2;
    [SerializeField] private Image SprayCanCover;
    [SerializeField] private GameObject ProgResButton;
    [SerializeField] private GameObject AreYouSureButton;
    
    [SerializeField] private GameObject WonRaceIndicator;
    
    public RacePresets.Difficulty DifficultySelected = RacePresets.Difficulty.Hard;

    
    [Header("Races Completed")]
    [SerializeField] private int UnlockTerrainAt = 4;
    [SerializeField] private int UnlockColoursAt = 9;
    /// <summary>
    /// Its length sets how many keys, Race0 up to RaceN-1, are read in Start and cleared in
    /// YouAreSure.
    /// </summary>
    [SerializeField] private bool[] RacesFinished;
    
    private void Start()
    {
        foreach (Transform i in TerrainButton.transform)
        {
            i.gameObject.SetActive(false);
        }
        // Shows only the child icon whose index is the current terrain, so each terrain button
        // needs a child for every terrain value.
        TerrainButton.transform.GetChild(_gameManager.CurrentTerrain).gameObject.SetActive(true);
        
        foreach (Transform z in TerrainButton2.transform)
        {
            z.gameObject.SetActive(false);
        }
        TerrainButton2.transform.GetChild(_gameManager.CurrentTerrain).gameObject.SetActive(true);
        
        
        SprayCanCover.color = _gameManager.YoWhatColourAmI("Player");


        
        int RacesFinishedNumber = 0;
        for (int i = 0; i < RacesFinished.Length; i++)
        {
            // Any nonzero stored value counts as finished here.
            if (PlayerPrefs.GetInt("Race" + i.ToString(), 0) == 0)
            {
                RacesFinished[i] = false;
            }
            else
            {
                RacesFinished[i] = true;
                RacesFinishedNumber++;
            }
            
        }
        Debug.Log(RacesFinishedNumber);
        // The highest threshold is checked first, so with the defaults 9 or more finished races
        // show the triple confirm, 4 to 8 show the double, and fewer show the single.
        if (RacesFinishedNumber >= UnlockColoursAt)
        {
            TripleConf.SetActive(true);
            DoubleConf.SetActive(false);
            SingleConf.SetActive(false);
        }
        else if (RacesFinishedNumber >= UnlockTerrainAt)
        {
            TripleConf.SetActive(false);
            DoubleConf.SetActive(true);
            SingleConf.SetActive(false);
        }
        else
        {
            TripleConf.SetActive(false);
            DoubleConf.SetActive(false);
            SingleConf.SetActive(true);
        }
        


        CheckWonStatus();

        _cameraPosition = _camera.transform.position;
        // Sets a slow idle road speed for the menu; StartGame later ramps it down to zero.
        _gameManager.UpdateRoad(0.2f, 0);
        _animator.SetBool(LeftPanel, true);


        SelectedRaceID = 0;
        // Starts on the first preset, so configs must not be empty.
        selectRaceText.text = _racePresets.configs[SelectedRaceID].RaceName;
        
        GraphTargDist = (_racePresets.configs[SelectedRaceID].raceDistance / MaxDist);
        GraphTargSped = (_racePresets.configs[SelectedRaceID].enemyAcceleration / MaxSped);
        GraphTargGear = (_racePresets.configs[SelectedRaceID].numberOfGears / MaxGear);
    }



    /// <summary>
    /// Swaps in the confirm button for one second; YouAreSure has to be pressed within that window
    /// before the reset button returns.
    /// </summary>
    public async void ResetButton()
    {
        AreYouSureButton.SetActive(true);
        ProgResButton.SetActive(false);
        
        await Task.Delay(1000);

        AreYouSureButton.SetActive(false);
        ProgResButton.SetActive(true);
    }
    public void YouAreSure()
    {
        for (int i = 0; i < RacesFinished.Length; i++)
        {
            PlayerPrefs.SetInt("Race" + i.ToString(), 0);
            RacesFinished[i] = false;
        }
        AreYouSureButton.SetActive(false);
        ProgResButton.SetActive(true);
        
        // Clearing every flag drops the count below both thresholds, so only the single confirm is
        // shown.
        TripleConf.SetActive(false);
        DoubleConf.SetActive(false);
        SingleConf.SetActive(true);

        CheckWonStatus();
    }





    private bool CameraIdling = true;
    public void LateUpdate()
    {
        if (CameraIdling)
        {
            // The bob has an amplitude of 0.1 units and a period of about 7.85 seconds (2π / 0.8);
            // it stops once StartGame clears CameraIdling.
            _camera.transform.position = _cameraPosition + Vector3.up * (MathF.Sin(Time.time * 0.8f) * 0.1f);
        }
         
        // Each frame closes 10% of the remaining gap, so a bar heading from 0 to 0.5 reads 0.05,
        // then 0.095, and so on.
        GraphDist.fillAmount = Mathf.Lerp(GraphDist.fillAmount, GraphTargDist, 0.1f);
        GraphSped.fillAmount = Mathf.Lerp(GraphSped.fillAmount, GraphTargSped, 0.1f);
        GraphGear.fillAmount = Mathf.Lerp(GraphGear.fillAmount, GraphTargGear, 0.1f);
    }
    


    
    public async void StartGameButton()
    {
        if(BlockButtons) return;
        BlockButtons = true;
        // If the panel is open on this window it closes; if it is open on another window the
        // windows are swapped; if it is closed it opens on this window.
        if (_animator.GetBool(RightPanel))
        {
            if (StartWindow.activeInHierarchy)
            {
                _animator.SetBool(RightPanel, false);
            }
            else
            {
                SwitchWindows(StartWindow);
            }
        }
        else
        {
            _animator.SetBool(RightPanel, true);
            StartWindow.SetActive(true);
            OptionsWindow.SetActive(false);
            HelpWindow.SetActive(false);
        }
        
        // SwitchWindows is not awaited, so its own 250 ms close-and-reopen runs alongside this
        // lock.
        await Task.Delay(250);
        BlockButtons = false;
    }
    public async void OptionsButton()
    {
        if(BlockButtons) return;
        BlockButtons = true;
        // Same open, close or swap rule as StartGameButton, applied to the options window.
        if (_animator.GetBool(RightPanel))
        {
            if (OptionsWindow.activeInHierarchy)
            {
                _animator.SetBool(RightPanel, false);
            }
            else
            {
                SwitchWindows(OptionsWindow);
            }
        }
        else
        {
            _animator.SetBool(RightPanel, true);
            StartWindow.SetActive(false);
            OptionsWindow.SetActive(true);
            HelpWindow.SetActive(false);
        }
        await Task.Delay(250);
        BlockButtons = false;
    }

    public async void HelpButton()
    {
        if(BlockButtons) return;
        BlockButtons = true;
        
        // Same open, close or swap rule as StartGameButton, applied to the help window.
        if (_animator.GetBool(RightPanel))
        {
            if (HelpWindow.activeInHierarchy)
            {
                _animator.SetBool(RightPanel, false);
            }
            else
            {
                SwitchWindows(HelpWindow);
            }
        }
        else
        {
            _animator.SetBool(RightPanel, true);
            StartWindow.SetActive(false);
            OptionsWindow.SetActive(false);
            HelpWindow.SetActive(true);
        }
        await Task.Delay(250);
        BlockButtons = false;
    }
    
    /// <summary>
    /// Hides the panel, waits 250 ms for it to close, changes the visible window while it is
    /// hidden, then reopens the panel.
    /// </summary>
    public async void SwitchWindows(GameObject SwitchTo)
    {
        _animator.SetBool(RightPanel, false);


        await Task.Delay(250);
        
        StartWindow.SetActive(false);
        OptionsWindow.SetActive(false);
        HelpWindow.SetActive(false);
        
        SwitchTo.SetActive(true);
        _animator.SetBool(RightPanel, true);

    }




    public void QuitGameButton()
    {
        Application.Quit();
    }
    public async void ConfirmButtonPressed()
    {
        // The blend to the game camera starts once; a second press while it runs is ignored.
        if (_moveToGameCamera) return;
        // Nothing in this class clears the flag, so confirm takes effect once per MainMenu
        // instance.
        _moveToGameCamera = true;
        await StartGame();
    }
    public void DecrementSelectedRace()
    {
        // At the first race the index stays put, and the press only refreshes the same race.
        if (SelectedRaceID - 1 >= 0) SelectedRaceID--;
        
        selectRaceText.text = _racePresets.configs[SelectedRaceID].RaceName;
        
        GraphTargDist = (_racePresets.configs[SelectedRaceID].raceDistance / MaxDist);
        GraphTargSped = (_racePresets.configs[SelectedRaceID].enemyAcceleration / MaxSped);
        GraphTargGear = (_racePresets.configs[SelectedRaceID].numberOfGears / MaxGear);
        CheckWonStatus();
    }
    public void IncrementSelectedRace()
    {
        // At the last preset the index stays put, and the stats and win flag are refreshed
        // unchanged.
        if (SelectedRaceID + 1 < _racePresets.configs.Length) SelectedRaceID++;

        selectRaceText.text = _racePresets.configs[SelectedRaceID].RaceName;

        GraphTargDist = (_racePresets.configs[SelectedRaceID].raceDistance / MaxDist);
        GraphTargSped = (_racePresets.configs[SelectedRaceID].enemyAcceleration / MaxSped);
        GraphTargGear = (_racePresets.configs[SelectedRaceID].numberOfGears / MaxGear);
        CheckWonStatus();
    }

    public void ChangeTerrain()
    {
        // GameManager changes the terrain first, so the icons below show the new CurrentTerrain.
        _gameManager.TerrainChange();
        
        foreach (Transform i in TerrainButton.transform)
        {
            i.gameObject.SetActive(false);
        }

        TerrainButton.transform.GetChild(_gameManager.CurrentTerrain).gameObject.SetActive(true);
        
        foreach (Transform i in TerrainButton2.transform)
        {
            i.gameObject.SetActive(false);
        }
        TerrainButton2.transform.GetChild(_gameManager.CurrentTerrain).gameObject.SetActive(true);
        
    }
    
    public void ColourChange()
    {
        _gameManager.CarColourChange();
        // The colour is read back after the change so the spray can shows whatever GameManager now
        // returns for "Player".
        SprayCanCover.color = _gameManager.YoWhatColourAmI("Player");
    }
    
    
    private void CheckWonStatus()
    {
        // Only a stored value of exactly 1 marks the selected race as won.
        if (PlayerPrefs.GetInt("Race" + SelectedRaceID, 0) == 1)
        {
            WonRaceIndicator.SetActive(true);
        }
        else
        {
            WonRaceIndicator.SetActive(false);
        }
    }
    
    
    public async Task StartGame()
    {
        _animator.SetBool(LeftPanel, false);
        _animator.SetBool(RightPanel, false);
        
        _gameManager.StartGame(_racePresets.GetDifficultyConfigs(DifficultySelected));
        // The race load is started without awaiting it, so RaceScene loads during the camera blend
        // and is awaited only afterwards.
        Task racePrepared = _gameManager.InitializeRace(SelectedRaceID);
        
        
        
        float moveStartTime = Time.time;
        CameraIdling = false;
        
        float timeToBlend = 5;
        while (Time.time - moveStartTime < timeToBlend)  // I prefer time related constant duration moves because distance moves are washed out by the end
        {
            try
            {
                // The road speed falls from 0.2 to 0 within the first half second, because 0.2 - t
                // / 5 * 2 reaches zero at t = 0.5.
                _gameManager.UpdateRoad(Mathf.Clamp01(0.2f - (Time.time - moveStartTime)/ timeToBlend * 2), 0);
                // The blend factor grows from 0 toward 1 over five seconds and is applied to the
                // current position each frame, so the camera closes in faster than linearly and
                // ends at about the target.
                _camera.transform.position = 
                    Vector3.Lerp(_camera.transform.position, _cameraTarget, (Time.time - moveStartTime) / timeToBlend);

                _camera.transform.rotation =
                    Quaternion.Lerp(_camera.transform.rotation, Quaternion.Euler(_rotationTarget), (Time.time - moveStartTime) / timeToBlend);
                
                
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            await Task.Yield();
            // Leaves the loop once play mode has ended, so the blend stops touching the camera and
            // GameManager.
            if (!Application.isPlaying) return;
            
        }
        // The race scene is activated only after both the five-second blend and the load to 90%
        // are done; the menu camera is switched off first.
        await racePrepared;
        _camera.enabled = false;
        
        _gameManager.ActivateRaceScene();
    }
    
}
