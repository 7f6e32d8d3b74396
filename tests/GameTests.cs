/*
 * Drives the whole game by typing command lines into Commands, then reads the outcome back through
 * GameObject.Find, the loaded scene list, audio sources, animators, materials and PlayerPrefs.
 * Boot points PlayerPrefs at the test's own file and seeds won races before the game starts, so a
 * second Boot in the same test sees what the first one saved. Run splits a string on '|' and feeds
 * the pieces in order, so waits, presses, moves and calls interleave as a player's would. Parallel
 * runs are disabled for the assembly, since the scene manager, render settings and PlayerPrefs are
 * shared statics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ShiftPattern;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game through the start, as a player would, with PlayerPrefs in a file of each test's own.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own Guid-named file and
    /// sees no other test's saved wins or volume.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid() + ".txt");
    Commands game;

    /// <summary>
    /// wonRaces writes Race{n} = 1 for each listed index, so Boot(false, 0, 1, 2) starts with three
    /// wins saved.
    /// </summary>
    void Boot(bool paced = false, params int[] wonRaces)
    {
        // Paced waits block this pool thread, so the timers of Task.Delay need others to run on.
        ThreadPool.SetMinThreads(8, 8);
        // The file name is set before the wins are written, so they land in this test's file that
        // the game then reads.
        PlayerPrefs.FileName = prefs;
        foreach (var race in wonRaces) PlayerPrefs.SetInt("Race" + race, 1);
        game = Commands.Boot(prefs, paced);
    }

    void Run(string lines)
    {
        // Splitting "press Clutch|move up|release Clutch" gives three lines run in that order.
        foreach (var line in lines.Split('|')) game.Run(line);
    }

    /// <summary>
    /// Each increment moves the selection one race from the first, so StartRace(2) races the third;
    /// the 5.2 s wait lets the race scene load.
    /// </summary>
    void StartRace(int race = 0)
    {
        Boot();
        for (int i = 0; i < race; i++) Run("call IncrementSelectedRace");
        Run("call ConfirmButtonPressed|wait 5.2");
    }

    /// <summary>
    /// Every move is wrapped in a clutch press and release, because the shifter enters and leaves
    /// gears only with the clutch in.
    /// </summary>
    void Shift(string moves) => Run("press Clutch|" + moves + "|release Clutch");

    /// <summary>
    /// Race 1: first gear at the end of the countdown, second near the limiter, past the line well before the rival.
    /// </summary>
    void DriveToWin()
    {
        StartRace();
        Run("wait 7.4");
        // The 0.1 s waits inside the clutch give both shifts a length of 0.1 s, which the AvShift
        // check reads back.
        Shift("wait 0.1|move left|move up");
        Run("press Accelerate|wait 17");
        Shift("wait 0.1|move down|move down");
        Run("wait 10");
    }

    /// <summary>
    /// A missing object makes Find throw a NullReferenceException, while Active only checks for
    /// null; in Unity, GameObject.Find returns only active objects.
    /// </summary>
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    static bool Active(string name) => GameObject.Find(name) != null;
    static string Text(string name) => Find<TextMeshProUGUI>(name).text;
    static string[] LoadedScenes() => Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).ToArray();

    [Fact]
    public void BootLoadsTheMenuWithItsMusicUnderATurningSky()
    {
        Boot();
        // The rotation is read before the wait so a later larger value shows that the sky turned
        // during that second.
        float sky = RenderSettings.skybox.GetFloat("_Rotation");
        Run("wait 1");
        // The Boot scene stays loaded beside the menu instead of being replaced.
        Assert.Equal(new[] { "Boot", "MainMenuScene" }, LoadedScenes());
        Assert.True(Find<AudioSource>("StartTrack").isPlaying);
        Assert.Equal("MenuStart", Find<AudioSource>("StartTrack").clip.name);
        Assert.True(RenderSettings.skybox.GetFloat("_Rotation") > sky);
    }

    [Fact]
    public void RaceSelectionShowsNameEasedBarsAndWinsWithinTheList()
    {
        Boot(false, 1);
        // Decrementing from the first race leaves ROOKIE selected, and race 0 has no saved win.
        Run("call DecrementSelectedRace|wait 0.1");
        Assert.Equal("ROOKIE", Text("SelectRaceText"));
        Assert.False(Active("WonRaceIndicator"));
        Run("call IncrementSelectedRace|wait 2");
        Assert.Equal("DUSTY", Text("SelectRaceText"));
        Assert.True(Active("WonRaceIndicator"));
        // The expected fills are 0.075, 0.0625 and about 0.364, compared to three decimal places.
        Assert.Equal(300 / 4000f, Find<Image>("GraphDist").fillAmount, 3);
        Assert.Equal(0.5f / 8, Find<Image>("GraphSped").fillAmount, 3);
        Assert.Equal(4 / 11f, Find<Image>("GraphGear").fillAmount, 3);
        // The test expects twelve more steps to end on LEGEND, so the selection stays within the
        // list instead of wrapping.
        for (int i = 0; i < 12; i++) Run("call IncrementSelectedRace");
        Assert.Equal("LEGEND", Text("SelectRaceText"));
    }

    [Fact]
    public void MenuButtonsOpenSwitchAndCloseTheRightPanel()
    {
        Boot(true);
        var animator = Find<Animator>("Menu");
        Run("call StartGameButton");
        Assert.True(animator.GetBool("RightPanel"));
        Assert.True(Active("StartWindow"));
        Run("wait 0.4|call OptionsButton|wait 0.4");
        Assert.True(Active("OptionsWindow"));
        Assert.False(Active("StartWindow"));
        Assert.True(animator.GetBool("RightPanel"));
        Run("call HelpButton|wait 0.4");
        Assert.True(Active("HelpWindow"));
        // Pressing Help again while its panel is open closes the right panel.
        Run("wait 0.2|call HelpButton");
        Assert.False(animator.GetBool("RightPanel"));
    }

    [Fact]
    public void VolumeSetsTextAndDecibelsAndIsRestoredAtTheNextStart()
    {
        Boot();
        Run("call OptionsButton|call OnMasterChange 0.5");
        Assert.Equal("50%", Text("MasterText"));
        Assert.True(Scenes.Mixer.GetFloat("MasterVol", out float decibels));
        // −6.02 equals 20 × log10(0.5) to two places, the decibel value expected for half volume.
        Assert.Equal(-6.02f, decibels, 2);

        // A second boot on the same prefs file checks that the slider and mixer come back at 0.5.
        Boot();
        Run("call OptionsButton");
        Assert.Equal(0.5f, Find<Slider>("MasterSlider").value);
        Assert.True(Scenes.Mixer.GetFloat("MasterVol", out decibels));
        Assert.Equal(-6.02f, decibels, 2);
    }

    [Fact]
    public void ResetProgressTimesOutAfterASecondAndClearsOnTheSecondPress()
    {
        Boot(true, 0, 1, 2, 3);
        Run("call ResetButton");
        Assert.True(Active("AreYouSureButton"));
        // Waiting 1.2 s lets the one-second confirmation time out, after which the saved win must
        // still be there.
        Run("wait 1.2");
        Assert.False(Active("AreYouSureButton"));
        Assert.True(Active("ProgResButton"));
        Assert.Equal(1, PlayerPrefs.GetInt("Race0"));

        // The confirmation is pressed straight away this time, and all ten keys Race0 to Race9
        // must read 0.
        Run("call ResetButton|call YouAreSure");
        Assert.All(Enumerable.Range(0, 10), i => Assert.Equal(0, PlayerPrefs.GetInt("Race" + i)));
        Assert.True(Active("SingleConf"));
        Assert.False(Active("DoubleConf"));
        Assert.False(Active("WonRaceIndicator"));
    }

    [Fact]
    public void ConfirmButtonOffersTerrainAtFourWinsAndColoursAtNine()
    {
        // Three saved wins give SingleConf, four give DoubleConf and nine give TripleConf, each
        // hiding the previous button.
        Boot(false, 0, 1, 2);
        Assert.True(Active("SingleConf"));
        Assert.False(Active("DoubleConf"));
        Boot(false, 0, 1, 2, 3);
        Assert.True(Active("DoubleConf"));
        Assert.False(Active("SingleConf"));
        Boot(false, Enumerable.Range(0, 9).ToArray());
        Assert.True(Active("TripleConf"));
        Assert.False(Active("DoubleConf"));
    }

    [Fact]
    public void TerrainSwitchesSceneryAndBothButtonsAndBack()
    {
        Boot(false, Enumerable.Range(0, 9).ToArray());
        Run("call ChangeTerrain");
        Assert.True(Active("Dunes") && Active("Cacti"));
        Assert.False(Active("Trees") || Active("Grass"));
        var buttons = GameObject.Find("LeftPanel").GetComponentsInChildren<Transform>(true).Where(t => t.name.StartsWith("TerrainButton")).ToList();
        Assert.Equal(2, buttons.Count);
        // Each terrain button must show its second child and hide its first.
        Assert.All(buttons, button => Assert.True(!button.GetChild(0).gameObject.activeSelf && button.GetChild(1).gameObject.activeSelf));
        Run("call ChangeTerrain");
        Assert.True(Active("Trees"));
        Assert.False(Active("Dunes"));
    }

    [Fact]
    public void CarColourStepsOnShowsOnTheSprayCanAndTheRivalAvoidsIt()
    {
        Boot(false, Enumerable.Range(0, 9).ToArray());
        var body = Find<Renderer>("Body").material;
        var rival = Find<Renderer>("Model0").material;
        var roadVisuals = Find<RoadVisualsView>("RoadVisuals");
        // Repeating the call checks the rule over many picks of the rival's colour rather than a
        // single one.
        for (int i = 0; i < 30; i++)
        {
            roadVisuals.SetEnemyCarSprite(0);
            Assert.NotEqual(body.GetColor("_ColPal2"), rival.GetColor("_ColPal2"));
        }

        Run("call ColourChange");
        // The stub's Color equality is exact and the alpha defaults to 1, so the body colour must
        // match (0.1, 0.7, 0.2, 1) exactly.
        Assert.Equal(new Color(0.1f, 0.7f, 0.2f), body.GetColor("_ColPal2"));
        Assert.Equal(body.GetColor("_ColPal2"), Find<Image>("SprayCanCover").color);
    }

    [Fact]
    public void QuitEndsTheGame()
    {
        Boot();
        Run("call QuitGameButton|wait 1");
        Assert.False(Application.isPlaying);
        // Time.time stays near 0.1 though a second was waited, so time no longer advances after
        // the quit.
        Assert.Equal(0.1f, Time.time, 3);
    }

    [Fact]
    public void StartingARaceSwapsTheScenesAndShowsTheRaceRival()
    {
        StartRace(2);
        Assert.Equal(new[] { "Boot", "RaceScene" }, LoadedScenes());
        Assert.Equal("GameStart", Find<AudioSource>("StartTrack").clip.name);
        // Start must already be set on the road animator when the scene finishes loading.
        Assert.True(Find<Animator>("Road").GetBool("Start"));
        Assert.True(Active("Model2"));
        Assert.False(Active("Model0") || Active("Model1"));

        // A second press during the blend starts no second load, which would hold the first.
        Boot();
        Run("call ConfirmButtonPressed|call ConfirmButtonPressed|wait 5.2");
        Assert.Equal(new[] { "Boot", "RaceScene" }, LoadedScenes());
    }

    [Fact]
    public void DrivingWaitsForTheCountdownThenShiftsAndPenalisesAnOverRev()
    {
        StartRace();
        var car = Find<PlayerCar>("PlayerCar");
        // Seven seconds with the gas held are still inside the countdown: the clutch is forced,
        // neither car moves, yet the engine revs above 1000.
        Run("press Accelerate|wait 7");
        Assert.True(car.forcedClutch);
        Assert.Equal(0, car.speed);
        Assert.Equal(0, Find<EnemyCar>("EnemyCar").speed);
        Assert.True(car.rpm > 1000);

        Run("wait 0.4");
        Shift("move left|move up");
        Run("wait 17");
        Shift("move down|move down");
        Run("wait 3");
        Assert.Equal(2, Find<PlayerGearShifter>("Shifter").GetCurrentGear());
        float speed = car.speed;
        Assert.True(speed > 12.5f);
        // Two moves up from second lead back toward first; the assertion expects the car's speed
        // to be halved at once.
        Shift("move up|move up");
        Assert.Equal(speed * 0.5f, car.speed, 3);
    }

    [Fact]
    public void HudFollowsSpeedRevsProgressAndEngineSound()
    {
        StartRace();
        Run("wait 7.4");
        Assert.False(Active("ShiftLight"));
        Shift("move left|move up");
        Run("press Accelerate|wait 17");
        var car = Find<PlayerCar>("PlayerCar");
        var enemy = Find<EnemyCar>("EnemyCar");
        // The speed is shown as speed × 3.6 with one decimal and a km/h suffix.
        Assert.Equal($"{car.speed * 3.6f:F1} km/h", Text("Speed"));
        // At 4500 rpm the needle should sit at 360 − 4500 / 9000 × 260 = 230 degrees.
        Assert.Equal(360 - car.rpm / 9000 * 260, Find<Transform>("Needle").localRotation.eulerAngles.z, 1);
        Assert.True(Active("ShiftLight"));
        Assert.Equal(car.distanceTravelled / 2, Find<Slider>("PlayerProgress").value, 3);
        // The rival's bar is set before it moves, so it shows the frame before.
        Assert.Equal((enemy.distanceTraveled - enemy.speed * Time.deltaTime) / 2, Find<Slider>("EnemyProgress").value, 3);
        // The engine sounds crossfade over revs: 900 rpm gives (1 − 1) / 4 = 0, so only the low
        // sound plays, and 4500 rpm gives (5 − 1) / 4 = 1, so only the high sound plays.
        float low = 1 - Mathf.Clamp01((car.rpm / 900 - 1) / 4);
        Assert.Equal(low, Find<AudioSource>("EngineLow").volume, 3);
        Assert.Equal(1 - low, Find<AudioSource>("EngineHigh").volume, 3);
        var road = Find<Animator>("Road");
        // A speed of 40 should set the road's PlayerCarSpeed to 40 / 80 × 15 = 7.5.
        Assert.Equal(car.speed / 80 * 15, road.GetFloat("PlayerCarSpeed"), 3);
        // The offset of 3 means equal distances set OpponentCarDistance to 3, not 0.
        Assert.Equal(enemy.distanceTraveled - car.distanceTravelled + 3, road.GetFloat("OpponentCarDistance"), 3);
    }

    [Fact]
    public void RivalAcceleratesAtTheRaceRateAfterTheCountdown()
    {
        StartRace(2);
        var enemy = Find<EnemyCar>("EnemyCar");
        Run("wait 7.2");
        Assert.Equal(0, enemy.distanceTraveled);
        Run("wait 2.2");
        Assert.Equal(0.6f, enemy.acceleration);
        // After 9.4 s in all, a speed between 0.6 × 1.9 and 0.6 × 2.4 allows the rival to have
        // started anywhere from 7.0 s to 7.5 s.
        Assert.InRange(enemy.speed, 0.6f * 1.9f, 0.6f * 2.4f);
    }

    [Fact]
    public void WinningShowsTheResultsAndSavesTheWin()
    {
        DriveToWin();
        Assert.True(Find<Animator>("Road").GetBool("Finish"));
        Assert.True(Find<Animator>("WinScreen").GetBool("WinScreen"));
        Assert.Equal("YOU WIN", Text("Result"));
        Assert.Equal("ROOKIE", Text("Opponent"));
        // The time must read 0:2 followed by a digit, a colon and three more digits, so the win
        // takes twenty-some seconds.
        Assert.Matches(@"^0:2\d:\d{3}$", Text("RaceTime"));
        Assert.Equal("AHEAD BY", Text("DistanceLabel"));
        Assert.Matches(@"^\d+\.\d\dm$", Text("DistanceValue"));
        // Two shifts of 0.1 s beside the list's first entry of 0.
        Assert.Equal("67ms", Text("AvShift"));
        Assert.Equal(1, PlayerPrefs.GetInt("Race0"));
    }

    [Fact]
    public void IdlingLosesToTheRival()
    {
        StartRace();
        // Forty seconds without gas or clutch leave the rival ahead and no win saved.
        Run("wait 40");
        Assert.Equal("YOU LOSE", Text("Result"));
        Assert.Equal("BEHIND BY", Text("DistanceLabel"));
        Assert.Equal(0, PlayerPrefs.GetInt("Race0"));
    }

    [Fact]
    public void GasAfterTheScoreRollsReturnsToAFreshMenu()
    {
        DriveToWin();
        Run("wait 6");
        Assert.True(Find<Animator>("Road").GetBool("RollScore"));
        var shifter = Find<Animator>("Shifter");
        var clutch = Find<Animator>("Clutch");
        // The gas is released first, because it is still held from the race and only a fresh press
        // counts.
        Run("release Accelerate|press Accelerate|wait 0.2");
        Assert.Equal(new[] { "Boot", "MainMenuScene" }, LoadedScenes());
        Assert.False(Find<Animator>("Road").GetBool("RollScore"));
        Assert.Equal("MenuStart", Find<AudioSource>("StartTrack").clip.name);
        Assert.Equal("GameLoop", Find<AudioSource>("OverlapTrack").clip.name);
        Assert.True(Active("WonRaceIndicator"));
        // The race's shifter and car let go of the input with their scene.
        Run("move up|press Clutch");
        Assert.False(shifter.GetBool("Locked"));
        Assert.False(clutch.GetBool("ClutchPressed"));
    }

    [Fact]
    public void DecorFansOutByOffsetAndShrinksBehindTheOrigin()
    {
        Boot();
        // Trees turn 5 degrees per offset: Tree-3 gets +15, Tree3 gets −15, shown as 345, and
        // Tree6 gets −30, shown as 330.
        Assert.Equal(15, Find<Transform>("Tree-3").rotation.eulerAngles.y, 2);
        Assert.Equal(345, Find<Transform>("Tree3").rotation.eulerAngles.y, 2);
        Assert.Equal(330, Find<Transform>("Tree6").rotation.eulerAngles.y, 2);
        var scale = Find<Transform>("Decor").localScale;
        // 1 − 51 / 142.8 is about 0.643.
        Assert.Equal(1 - 51 / (102 * 1.4f), scale.x, 3);
        Assert.Equal(0.5f, scale.y, 3);
        Assert.Equal(0.5f, scale.z, 3);
    }

    [Fact]
    public void AnimationTestingFollowsBothCars()
    {
        StartRace();
        Run("wait 7.4");
        Shift("move left|move up");
        Run("press Accelerate|wait 10");
        var car = Find<PlayerCar>("PlayerCar");
        var animator = Find<Animator>("AnimationTesting");
        // With a maxSpeed of 40 and a speed of 20, PlayerCarSpeed is expected to be 20 / 40 × 30 =
        // 15.
        Assert.Equal(car.speed / car.maxSpeed * 30, animator.GetFloat("PlayerCarSpeed"), 3);
        Assert.Equal(Find<EnemyCar>("EnemyCar").distanceTraveled - car.distanceTravelled + 3, animator.GetFloat("OpponentCarDistance"), 3);
    }

    [Fact]
    public void GameMusicFadesTheMenuOutAndSchedulesItsLoop()
    {
        Boot();
        Assert.Equal("MenuLoop", Find<AudioSource>("LoopTrack").clip.name);
        Run("call ConfirmButtonPressed|wait 5.2");
        var overlap = Find<AudioSource>("OverlapTrack");
        Assert.Equal("MenuFadeout", overlap.clip.name);
        Assert.True(overlap.isPlaying);
        // Partway through its fade, the menu fade-out must be audible but below full volume.
        Assert.InRange(overlap.volume, 0.5f, 0.99f);
        Assert.Equal("GameLoop", Find<AudioSource>("LoopTrack").clip.name);
        Run("wait 1");
        Assert.False(overlap.isPlaying);
        // Once the fade-out has stopped, its volume must be back at 1 for the next use.
        Assert.Equal(1, overlap.volume);
    }

    [Fact]
    public void GeneratedPatternsHoldEveryGearOnceReachableFromNeutral()
    {
        for (int gears = 1; gears <= 10; gears++)
        {
            var graph = ShiftPatternGenerator.GenerateComplete(10, 10, gears, true);
            Assert.False(graph.HasLabel(graph.center));
            Assert.Equal(Enumerable.Range(1, gears), graph.labels.Values.OrderBy(gear => gear));
            // A breadth-first search from the centre over the adjacency collects every cell
            // reachable from neutral.
            var reached = new HashSet<Cell> { graph.center };
            var open = new Queue<Cell>(reached);
            while (open.Count > 0)
                foreach (var next in graph.adjacency[open.Dequeue()].Keys)
                    if (reached.Add(next)) open.Enqueue(next);
            // Assert.Subset takes the superset first, so every labelled gear cell must be
            // reachable.
            Assert.Subset(reached, graph.labels.Keys.ToHashSet());
            foreach (var (cell, neighbours) in graph.adjacency)
                Assert.All(neighbours.Keys, next =>
                {
                    // Each link joins cells one column or one row apart, and the reverse link must
                    // exist too.
                    Assert.Equal(1, Math.Abs(next.col - cell.col) + Math.Abs(next.row - cell.row));
                    Assert.True(graph.adjacency[next].ContainsKey(cell));
                });
        }

        var four = ShiftPatternGenerator.GenerateComplete(10, 10, 4, true);
        Assert.Equal(new Cell { col = 5, row = 5 }, four.center);
        // With four gears on a 10 by 10 grid, gears 1 and 3 sit at row 9 and gears 2 and 4 at row
        // 1, in the columns beside the centre (5, 5).
        Assert.Equal(new[] { (4, 9), (4, 1), (6, 9), (6, 1) }, four.labels.OrderBy(pair => pair.Value).Select(pair => (pair.Key.col, pair.Key.row)));
    }

    [Fact]
    public void ShifterEntersAndLeavesGearsOnlyWithTheClutchIn()
    {
        StartRace();
        Run("wait 7.4");
        var shifter = Find<PlayerGearShifter>("Shifter");
        var shifts = new List<int>();
        shifter.OnGearShift += shifts.Add;
        Run("move left|move up");
        // From the centre (5, 5), one move left and one move up reach (4, 8), so a single move can
        // cross several rows.
        Assert.Equal(new Cell { col = 4, row = 8 }, shifter.CurrentCell);
        Shift("move up");
        Assert.Equal(1, shifter.GetCurrentGear());
        Run("move down");
        // Moving down without the clutch leaves the car in first.
        Assert.Equal(1, shifter.GetCurrentGear());
        Shift("move down|move right|move up");
        Assert.Equal(3, shifter.GetCurrentGear());
        // The events are first entered, then neutral (0) on leaving it, then third, and second is
        // never reported.
        Assert.Equal(new[] { 1, 0, 3 }, shifts);
        Assert.Equal(0, shifter.GetGearRatio(0));
        Assert.Equal(6.4f, shifter.GetGearRatio(1), 4);
        // Neutral has ratio 0, first 6.4, and each later gear 0.8 of the one before, so second is
        // 5.12.
        Assert.Equal(6.4f * 0.8f, shifter.GetGearRatio(2), 4);
    }
}
