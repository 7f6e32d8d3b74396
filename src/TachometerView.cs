/*
 * Each frame, turns the needle and sets the shift light from the injected car's rpm as a fraction
 * of its maxRPM.
 */
using UnityEngine;
using Zenject;

public class TachometerView : MonoBehaviour
{
    [SerializeField] private float maxNeedleAngle = 260.0f;
    [SerializeField] private float ShiftLightTrigger = 0.95f;

	private PlayerCar playerCar;

	[SerializeField] private RectTransform needleTransform;
	[SerializeField] private GameObject ShiftLight;

    [Inject]
	public void Construct(PlayerCar playerCar)
	{
		this.playerCar = playerCar;
	}

	private void Update()
	{
	float rpmFill = playerCar.rpm/playerCar.maxRPM;
        // 4500 of 9000 RPM is 0.5, which turns the needle 130° clockwise; the light comes on from
        // 0.95, or 8550 RPM.
        float angle = rpmFill * maxNeedleAngle;
        if(rpmFill >= ShiftLightTrigger){
			ShiftLight.SetActive(true);
		}else{
			ShiftLight.SetActive(false);
		}
        needleTransform.localRotation = Quaternion.Euler(0f, 0f, -angle);
    }
}
