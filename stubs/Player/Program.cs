// Stand-in for the Unity player: boots the game's first scene, runs its frames and turns typed lines into
// button calls, input actions, waits and a print of what the screen would show.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Commands
{
    public const string Help = "Commands: call Method [number], press|release Accelerate|Clutch, move up|down|left|right, wait SECONDS, show, quit";

    readonly bool paced;

    Commands(bool paced) => this.paced = paced;

    /// <summary>
    /// Loads the boot objects with PlayerPrefs kept in the given file and runs the first frames.
    /// </summary>
    public static Commands Boot(string prefsFile, bool paced)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        PlayerPrefs.FileName = prefsFile;
        Scenes.Register();
        SceneManager.LoadScene("Boot");
        var commands = new Commands(paced);
        commands.Run("wait 0.1");
        return commands;
    }

    public void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            switch (words[0])
            {
                case "call":
                    Call(words[1], words.Skip(2).Select(word => (object)float.Parse(word)).ToArray());
                    break;
                case "press":
                    Scenes.Input.FindAction(words[1]).Perform(1f);
                    break;
                case "release":
                    Scenes.Input.FindAction(words[1]).Cancel();
                    break;
                case "move":
                    var move = Scenes.Input.FindAction("Move");
                    move.Perform(words[1] switch
                    {
                        "up" => Vector2.up, "down" => Vector2.down, "left" => Vector2.left, "right" => Vector2.right,
                        _ => throw new ArgumentException("move up|down|left|right"),
                    });
                    move.Cancel();
                    break;
                case "wait":
                    Wait(float.Parse(words[1]));
                    break;
                case "show":
                    Console.Write(Engine.Show());
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
        }
    }

    /// <summary>
    /// Calls the public method on the active behaviour that has it, as a button or slider wired to it would.
    /// </summary>
    void Call(string method, object[] arguments)
    {
        var types = arguments.Select(argument => argument.GetType()).ToArray();
        var target = Engine.Behaviours().FirstOrDefault(behaviour => behaviour.GetType().GetMethod(method, types) != null);
        if (target == null) Console.WriteLine($"No active behaviour has {method}({string.Join(", ", types.Select(type => type.Name))})");
        else target.GetType().GetMethod(method, types).Invoke(target, arguments);
    }

    void Wait(float seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        int frames = (int)Math.Round(seconds / Time.deltaTime);
        for (int frame = 1; frame <= frames && Application.isPlaying; frame++)
        {
            Engine.Frame();
            if (paced) Thread.Sleep(Math.Max(0, (int)(frame * Time.deltaTime * 1000 - clock.ElapsedMilliseconds)));
        }
    }
}

public static class Program
{
    public static void Main()
    {
        var prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program", "PlayerPrefs.txt");
        var commands = Commands.Boot(prefs, paced: true);
        Console.WriteLine(Commands.Help);
        string line;
        while (Application.isPlaying && (line = Console.ReadLine()) != null) commands.Run(line);
    }
}
