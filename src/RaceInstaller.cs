using UnityEngine;
using Zenject;

public class RaceInstaller : MonoInstaller
{
    [SerializeField] private PlayerCar playerCar;
    [SerializeField] private EnemyCar enemyCar;
    [SerializeField] private RaceManager raceManager;
    [SerializeField] private PlayerGearShifter playerGearShifter;

    /// <summary>
    /// Binds the race scene's instances; the project's bindings stay reachable through the parent container.
    /// </summary>
    public override void InstallBindings()
    {
        Container.Bind<PlayerCar>().FromInstance(playerCar).AsSingle();
        Container.Bind<EnemyCar>().FromInstance(enemyCar).AsSingle();
        Container.Bind<RaceManager>().FromInstance(raceManager).AsSingle();
        Container.Bind<IGearShifter>().FromInstance(playerGearShifter).AsSingle();
    }
}
