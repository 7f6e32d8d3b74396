/*
 * Registers the GameManager, RacePresets, MusicManager and input action asset assigned in the
 * inspector with Zenject as single instances, so every [Inject] member receives these same
 * objects.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using Zenject;

public class ProjectInstaller : MonoInstaller
{
    [SerializeField] private GameManager gameManager;
    [SerializeField] private RacePresets racePresets;
    [SerializeField] private MusicManager musicManager;

    [FormerlySerializedAs("_inputActionMap")] [SerializeField]
    private InputActionAsset _inputActionAsset;
    
    
    /// <summary>
    /// Only existing instances are bound and nothing is created here, so every serialized field
    /// must be assigned.
    /// </summary>
    public override void InstallBindings()
    {
        
        Container.Bind<InputActionAsset>().FromInstance(_inputActionAsset).AsSingle();
        Container.Bind<GameManager>().FromInstance(gameManager).AsSingle();
        Container.Bind<RacePresets>().FromInstance(racePresets).AsSingle();
        Container.Bind<MusicManager>().FromInstance(musicManager).AsSingle();
        
        
    }
}
