using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }

// Starts the player's scene as the start program does, and keeps what it prints.
public static class Run
{
    public static List<string> Output = new List<string>();

    public static void Start(params string[] options)
    {
        Output = new List<string>();
        EngineHost.output = Output.Add;
        List<string> args = new List<string>(options);
        if (!args.Contains("--save")) { args.Add("--save"); args.Add(Directory.CreateTempSubdirectory().FullName); }
        Player.Start(args.ToArray());
    }

    // A save folder whose save says the tutorial is done.
    public static string TutorialDone()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        Application.persistentDataPath = dir;
        SaveGame save = new SaveGame();
        save.save_game.do_tutorial = true;
        save.Save();
        return dir;
    }

    // From the start to a match in which the user plays the green tower.
    public static void Match()
    {
        Start("--save", TutorialDone());
        Do("send Canvas changeState go_pregame", "send Canvas deactivateTowers", "send Canvas view3DLogo", "down 50 50", "up 50 50",
            "send Canvas startCountDown", "wait 3.5");
    }

    public static void Until(System.Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * 50 && !condition(); i++) EngineHost.Frame();
        Assert.True(condition());
    }

    public static void Do(params string[] commands)
    {
        foreach (string c in commands) Player.Execute(c);
    }

    public static T Find<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }

    public static Tower Tower(string name) { return Find<Tower>(name); }

    public static mk_derby_main Main { get { return Find<mk_derby_main>("_script"); } }

    public static bool Printed(string text) { return Output.Exists(l => l.Contains(text)); }
}
