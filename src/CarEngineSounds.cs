using UnityEngine;

public class CarEngineSounds : MonoBehaviour
{
    // --- Audio Sources ---
    [Header("AudioSources")]
    [SerializeField] private AudioSource EngineLowSpeed;
    [SerializeField] private AudioSource EngineHighSpeed;

    // --- State Variables ---
    public float CurrentRPM;
    private float LowEngineVol = 1f;
    
    
    private void Start()
    {
        

    }

    /// <summary>
    /// Volumes crossfade over RPM 1..5: at RPM 3 the low engine plays at 0.5 and the high engine at
    /// 0.5.
    /// </summary>
    void Update()
    {
        // Update low-speed engine sound based on RPM from 1.0 - 5.0f
        if (CurrentRPM - 1 != 0)
        {
            LowEngineVol = 1-Mathf.Clamp((CurrentRPM-1) / 4, 0, 1);
        }
        else
        {
            LowEngineVol = 1;
        }
        
        EngineLowSpeed.volume =  LowEngineVol;
        // The two volumes always sum to 1, so overall loudness stays constant across the
        // crossfade.
        EngineHighSpeed.volume = 1 - LowEngineVol;
        
        if (CurrentRPM - 1 != 0)
        {
            // Low pitch rises from 1 at RPM 1 to its cap of 3 at RPM 5.
            EngineLowSpeed.pitch = Mathf.Clamp( ((CurrentRPM - 1) / 2) + 1 , 1, 3);
            
        }

        // Update high-speed engine sound based on RPM from 5.0 - 10.0f
        if (CurrentRPM - 5 != 0)
        {
            // High pitch rises from 1 at RPM 5 to its cap of 3 at RPM 10.
            EngineHighSpeed.pitch = Mathf.Clamp(((CurrentRPM - 5) / 2.5f) + 1, 1, 3);
        }
    }
}
