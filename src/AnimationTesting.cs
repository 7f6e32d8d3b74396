/*
 * Each frame, drives two Animator parameters from the injected cars: the player's speed as a
 * fraction of max speed times 30, and the opponent's lead plus 3.
 */
using UnityEngine;
using Zenject;

public class AnimationTesting : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private double Speed;
    [SerializeField] private double Opponent;
    
    [Inject] private PlayerCar _playerCar;
    [Inject] private EnemyCar _enemyCar;

    void Update()
    {
        animator.SetFloat("PlayerCarSpeed",_playerCar.speed / _playerCar.maxSpeed * 30);
        animator.SetFloat("OpponentCarDistance",(_enemyCar.distanceTraveled - _playerCar.distanceTravelled + 3));
    }
}
