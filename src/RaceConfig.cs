using System;

[Serializable]
public class RaceConfig
{
    // RaceName is also the opponent's name on the results screen.
    public string RaceName;
    public float raceDistance;
    public float enemyAcceleration;
    public int numberOfGears;
    public int EnemyCarID;
}
