using System;
using System.IO;
using System.Reflection;
using Player;
using UnityEngine;

/// <summary>
/// Starts the game over a save folder of its own and taps when the dot is on its target.
/// </summary>
internal static class Play
{
    /// <summary>Level 1's saved entry when it is finished (3 stars: level 2 opens, level 3 stays locked).</summary>
    public const string L1 = "{\"Id\":1,\"Score\":1,\"Points\":[{\"x\":0,\"y\":0},{\"x\":0,\"y\":0}]}";

    public const string Level1Done = "{\"Levels\":[" + L1 + "]}";

    private static readonly FieldInfo Target = typeof(LevelController).GetField("_nextTappablePoint", BindingFlags.Instance | BindingFlags.NonPublic);

    public static LevelBehaviour Level
    {
        get { return MainApp.ViewModel.LevelBehaviour; }
    }

    public static LevelControllerManual Manual
    {
        get { return Level.GetController() as LevelControllerManual; }
    }

    /// <summary>A new temp folder, holding the save when one is given, and the game started over it.</summary>
    public static Session Start(string save = null)
    {
        var folder = Directory.CreateTempSubdirectory("game-test-").FullName;

        if (save != null)
        {
            File.WriteAllText(Path.Combine(folder, "save_v1.dat"), save);
        }

        return new Session(folder);
    }

    /// <summary>
    /// Runs step until the dot is within the level's near distance of the point it heads for.
    /// </summary>
    public static void ToTarget(Action step)
    {
        for (var frame = 0; frame < 3000; frame++)
        {
            var data = Level.LevelViewData;
            var target = (LevelViewDataPoint)Target.GetValue(Level.GetController());

            if (Vector3.Distance(Level.CurrentPlayerPoint.transform.position, data.GetWorldPos(target.position, Level.Camera)) < data.NearpointDiameter)
            {
                return;
            }

            step();
        }

        throw new TimeoutException("the dot never came near its target");
    }

    /// <summary>Lets frames run until the dot is on its target, then taps.</summary>
    public static void Hit(this Session session)
    {
        ToTarget(Engine.Step);
        session.Execute("tap");
    }
}
