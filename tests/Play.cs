using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Timeline;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays a fresh scene, built by the start's own class, with fresh singletons, fed with the
/// start's commands. Random spawns are off unless a test turns them on, so its timing is its own.
/// </summary>
public abstract class Play
{
    protected readonly GameScene scene;

    protected Play()
    {
        Engine.Clear();
        foreach (var singleton in new[] { typeof(Singlton<Player>), typeof(Singlton<ResourceManager>), typeof(Singlton<WeaponManager>) })
        {
            singleton.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        UnityEngine.Random.InitState(7);
        scene = new GameScene();
        scene.randomSpawns.enabled = false;
        Engine.Step(Program.FrameTime);
    }

    protected void Do(params string[] lines)
    {
        foreach (var line in lines)
        {
            Program.Run(scene, line);
        }
    }

    /// <summary>What the commands print, Debug lines included.</summary>
    protected string Said(params string[] lines)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        Do(lines);
        Console.SetOut(console);
        return output.ToString();
    }

    protected void LayPipeToOil() => Do("key S", "mouse 0 -1", "click", "mouse 4 -3.8", "wait 0.2", "click", "wait 0.1");

    protected static float Fuel => ResourceManager.Instance.GetResource();
    protected static string Screen => Engine.Screen();
    protected static int Count(string name) => Screen.Split(Environment.NewLine).Count(line => line.StartsWith(name + " "));
    protected string PlayerSprite => scene.player.GetComponent<SpriteRenderer>().sprite.name;
    protected bool Muted(int track) => ((TimelineAsset)scene.playerDirector.playableAsset).GetOutputTrack(track).muted;

    /// <summary>Sets a serialized field as the inspector would.</summary>
    protected static void Set(object target, string field, object value)
        => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
