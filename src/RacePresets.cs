/*
 * Holds the serialized race configurations that the menu passes to GameManager when a race starts.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class RacePresets : MonoBehaviour
{
    public enum Difficulty
    {
        Easy,
        Normal,
        Hard
    }
    [FormerlySerializedAs("Configs")]
    [FormerlySerializedAs("HardConfigs")]
    [SerializeField] public RaceConfig[] configs;
    public RaceConfig[] GetDifficultyConfigs(Difficulty difficulty)
    {
        return configs;
    }
}
