/*
 * Simulates the player car's speed and engine RPM each physics step from gas and clutch input and
 * from the gear read off an injected gear shifter. With the clutch in, in neutral or with
 * forcedClutch set, RPM free-revs and speed coasts; otherwise RPM follows speed through the gear
 * ratio and gas adds speed along a power curve. A shift between gears, or a clutch release in
 * gear, that would over-rev scales speed by moneyshiftSpeedPenalty. Update fills the progress bar
 * and times each clutch hold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Zenject;

    public class PlayerCar : MonoBehaviour
    {
        [Header("Drivetrain")]
        public float maxSpeed = 80f;

        [SerializeField] float coastDrag = 0.05f;

        [Header("RPM")]
        [SerializeField] float idleRPM = 1000f;
        [SerializeField] public float maxRPM = 9000f;
        [SerializeField] float targetRPMClimbRate = 800f; 

        [SerializeField] float freeRevRate = 3000f;
        [SerializeField] float rpmDecayRate = 1500f;

        [SerializeField]
        CarEngineSounds carEngineSounds;
        [SerializeField] Animator ClutchAnimator;

        [Header("Power Curve")]
        [SerializeField] float powerbandCenter = 0.6f;
        [SerializeField] float powerbandWidth = 0.3f;
        [SerializeField] float lowEndTorque = 0.3f;

        [Header("Shifting")]
        [SerializeField] float moneyshiftSpeedPenalty = 0.5f;

        //RPM variables
        public float rpm;
        public float speed;
        public float distanceTravelled;

        public bool _gasPressed;
        bool _clutchIn;
        int _previousGear = 0;
        /// <summary>
        /// Engine speed while disengaged; pressing the clutch seeds it with the current rpm so the
        /// revs carry on from there.
        /// </summary>
        float _freeRPM;

        IGearShifter _gearShifter;
        InputActionAsset _inputActionMap;
        /// <summary>
        /// Each handler is kept in a field so OnDestroy can remove the same delegate instance it
        /// added.
        /// </summary>
        Action<InputAction.CallbackContext> _onGas, _onGasReleased, _onClutch, _onClutchReleased;

        /// <summary>
        /// One entry per clutch hold, each holding the seconds the clutch stayed in; the list
        /// starts with a 0 entry.
        /// </summary>
        public List<float> ShiftTime = new List<float> { 0 };

        bool clutchPast;

        public bool forcedClutch = false;


        [Header("Progress Bar")]
        [SerializeField] Slider ProgressBar;       
        [SerializeField] Image ProgressBarCarSprite;
        private RaceConfig _currentRaceConfig;
        [Inject] private GameManager _gameManager;

        void Start()
        {
            _currentRaceConfig = _gameManager.GetCurrentRaceConfig();

            //Ask for colour of player vehicle
            AskColour();
        }

        public void AskColour()
        {
            ProgressBarCarSprite.color = _gameManager.YoWhatColourAmI("Player");
        }

        [Inject]
        public void Construct(InputActionAsset inputActionMap, IGearShifter gearShifter)
        {
            _gearShifter = gearShifter;
            _inputActionMap = inputActionMap;

            inputActionMap.FindAction("Accelerate").performed += _onGas = _ => _gasPressed = true;
            inputActionMap.FindAction("Accelerate").canceled += _onGasReleased = _ => _gasPressed = false;
            inputActionMap.FindAction("Clutch").performed += _onClutch = _ =>
            {
                _freeRPM = rpm;
                _clutchIn = true;
                _gearShifter.ClutchPressed();
            };
            inputActionMap.FindAction("Clutch").canceled += _onClutchReleased = _ =>
            {
                EngageClutch();
                _gearShifter.ClutchReleased();
            };
            _gearShifter.OnGearShift += OnGearShifted;
        }

        // The input asset outlives the race scene, so the handlers go with this car.
        void OnDestroy()
        {
            _inputActionMap.FindAction("Accelerate").performed -= _onGas;
            _inputActionMap.FindAction("Accelerate").canceled -= _onGasReleased;
            _inputActionMap.FindAction("Clutch").performed -= _onClutch;
            _inputActionMap.FindAction("Clutch").canceled -= _onClutchReleased;
        }

        float SpeedToRPM(float spd, int gear)
        {
            // Linear map from speed to RPM, scaled by the gear ratio: with idle 1000, max 9000,
            // maxSpeed 80 and ratio 1, speed 40 gives 1000 + 0.5 × 8000 = 5000. Neutral always
            // reads idle.
            if (gear == 0) return idleRPM;
            float gRatio = _gearShifter.GetGearRatio(gear);
            return idleRPM + (spd / maxSpeed) * (maxRPM - idleRPM) * gRatio;
        }

        void OnGearShifted(int newGear)
        {
            // Shifts into or out of neutral carry no penalty. Between two gears, speed is cut when
            // the new gear would put RPM above maxRPM: at speed 60 with ratio 1.5 RPM would be
            // 10000, so speed drops to 30 at a penalty of 0.5.
            if (newGear == 0 || _previousGear == 0)
            {
                _previousGear = newGear;
                return;
            }
            if(SpeedToRPM(speed, newGear) > maxRPM){
                speed *= moneyshiftSpeedPenalty;
            }
            _previousGear = newGear;
        }

        void EngineSound(float _rpm){
            if(rpm != 0){
                // Sound gets RPM/900 and the animator RPM/9000 × 2 + 1, so 9000 RPM reads 10 and
                // 3, while 1000 RPM reads about 1.11 and 1.22.
                carEngineSounds.CurrentRPM = _rpm/900;

                ClutchAnimator.SetFloat("RPM",_rpm/9000*2 + 1);
            }else{
                carEngineSounds.CurrentRPM = _rpm;

                ClutchAnimator.SetFloat("RPM",_rpm);
            }
            
        }

        void Update()
        {
            if(distanceTravelled != 0){
                // Progress is a percentage of the race distance clamped to 0–100, so 250 of 1000
                // gives 25.
                ProgressBar.value = Mathf.Clamp(distanceTravelled/_currentRaceConfig.raceDistance * 100, 0, 100);
            }else{
                ProgressBar.value = distanceTravelled;
            }
            if (_clutchIn)
            {
                if(!clutchPast){
                    ShiftTime.Add(Time.deltaTime);
                }else{
                    ShiftTime[ShiftTime.Count - 1] += Time.deltaTime;
                }
                clutchPast = true;
            }
            else if(clutchPast){
                clutchPast = false;
            }
        }

        void FixedUpdate()
        {
            int gear = _gearShifter.GetCurrentGear();


            if (forcedClutch || _clutchIn || gear == 0)
            {
                if (_gasPressed)
                {
                    // Free revs climb by freeRevRate per second with gas and fall by rpmDecayRate
                    // without it, clamped to the idle–max range; at a 0.02 s step that is +60 or
                    // −30 RPM.
                    _freeRPM += freeRevRate * Time.fixedDeltaTime;
                }
                else
                {
                    _freeRPM -= rpmDecayRate * Time.fixedDeltaTime;
                }
                _freeRPM = Mathf.Clamp(_freeRPM, idleRPM, maxRPM);

                rpm = _freeRPM;

                EngineSound(rpm);

                speed *= (1f - coastDrag * Time.fixedDeltaTime);
            }
            else
            {
                rpm = SpeedToRPM(speed, gear);
                rpm = Mathf.Clamp(rpm, idleRPM, maxRPM);
                EngineSound(rpm);

                // Drive stops 50 RPM short of maxRPM; off the gas, drag is twice the coasting
                // rate.
                if (_gasPressed && rpm < maxRPM - 50)
                {

                    float gMult = _gearShifter.GetGearRatio(gear);
                    float rpmRange = maxRPM - idleRPM;
                    // accelFactor is the speed gain per second that would lift RPM by
                    // targetRPMClimbRate in this gear: 800 × 80 ÷ (8000 × 1) = 8.
                    float accelFactor = targetRPMClimbRate * maxSpeed / (rpmRange * gMult);
                    float normRPM = (rpm - idleRPM) / rpmRange;
                    float normDiff = (normRPM - powerbandCenter) / powerbandWidth;
                    // Bell-shaped torque peaks at 1 when normalised RPM equals powerbandCenter; at
                    // 0.9, with centre 0.6 and width 0.3, it is e^−1 ≈ 0.37. The Lerp floor
                    // lowEndTorque/gear shrinks in higher gears (0.1 in third), and gear is never
                    // 0 in this branch.
                    float torqueMult = Mathf.Exp(-normDiff * normDiff);
                    torqueMult = Mathf.Lerp(lowEndTorque / gear, 1f, torqueMult);

                    speed += accelFactor * torqueMult * Time.fixedDeltaTime;

                }
                else
                {
                    speed *= (1f - coastDrag * 2f * Time.fixedDeltaTime);
                }

                speed = Mathf.Max(speed, 0f);
                rpm = SpeedToRPM(speed, gear);
                rpm = Mathf.Clamp(rpm, idleRPM, maxRPM);
            }

            speed = Mathf.Max(speed,0f);
            distanceTravelled+=speed*Time.fixedDeltaTime;
        }

        void EngageClutch()
        {
            int gear = _gearShifter.GetCurrentGear();
            if (gear == 0)
            {
                _clutchIn = false; 
                return;
            }

            // Releasing the clutch applies the same over-rev cut as a gear shift against the
            // current speed, before RPM is resynced to that speed.
            if (SpeedToRPM(speed, gear) > maxRPM)
            {
                speed *= moneyshiftSpeedPenalty;
            }
            rpm = SpeedToRPM(speed, gear);
            rpm = Mathf.Clamp(rpm, idleRPM, maxRPM);
            _clutchIn = false;
        }
    }
