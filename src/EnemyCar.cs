/*
 * Moves the opponent with constant acceleration once StartRace is called, and shows its progress
 * on a slider tinted with the enemy colour from GameManager. Start reads the current race config,
 * so GameManager must already hold its configs and index.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class EnemyCar : MonoBehaviour
{
    // Variables
    public float acceleration = 5f;
    public float speed, distanceTraveled;
    public bool raceBegun;

    [SerializeField] public Slider ProgressBar;
    [SerializeField] public Image ProgressBarCarSprite;
    
    
    private RaceConfig _currentRaceConfig;
    [Inject] private GameManager _gameManager;

    void Start()
    {
        _currentRaceConfig = _gameManager.GetCurrentRaceConfig();
        acceleration = _currentRaceConfig.enemyAcceleration;
        AskColour();
    }

    public void AskColour()
    {
        ProgressBarCarSprite.color = _gameManager.YoWhatColourAmI("Enemy");
    }
    
    
    public void StartRace()
    {
        raceBegun = true;
    }

    void Update()
    {
        if (distanceTraveled != 0)
        {
            // Shows progress as a percentage of the race distance, clamped to 0–100; for example,
            // 500 of 2000 gives 25.
            ProgressBar.value = Mathf.Clamp((distanceTraveled / _currentRaceConfig.raceDistance) * 100, 0f, 100f);
        }
        else
        {
            ProgressBar.value = distanceTraveled;
        }
        
        
        if(!raceBegun) return;
        // Speed is raised before distance uses it, so each frame's distance step already includes
        // that frame's acceleration.
        speed += acceleration * Time.deltaTime; // Accelerate over time
        distanceTraveled += speed * Time.deltaTime; // Update distance traveled
    }
}
