/*
 * Shows the injected player car's speed times 3.6 with one decimal and a km/h label, so 10 becomes
 * "36.0 km/h".
 */
using TMPro;
using UnityEngine;
using Zenject;

[RequireComponent(typeof(TextMeshProUGUI))]
public class PlayerVelocityView : MonoBehaviour
{
    
    private TextMeshProUGUI _text;
    private PlayerCar _playerCar;

    private void Awake()
    {
        _text = GetComponent<TextMeshProUGUI>();
    }

    [Inject]
    public void Construct(PlayerCar playerCar)
    {
        _playerCar = playerCar;
    }

    void Update()
    {
        _text.text = $"{_playerCar.speed * 3.6f:F1} km/h";
    }
}
