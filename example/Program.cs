using System;
using System.Globalization;
using BRANOVIK.PixelCableRenderer.Demo;
using UnityEngine;

/// <summary>
/// The start, doing Unity's part: it builds the scene, then runs frames from the commands that it reads
/// one a line from standard input, until the input ends.
/// </summary>
public static class Program
{
    /// <summary>The fixed frame step, in seconds.</summary>
    public const float FrameTime = 0.02f;

    public static void Main()
    {
        var scene = new GameScene();
        Engine.Step(FrameTime);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(scene, line);
        }
    }

    public static void Run(GameScene scene, string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.Length > 0 ? words[0] : "")
            {
                case "":
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]));
                    break;
                case "axis":
                    Input.SetAxis("Horizontal", Number(words[1]));
                    break;
                case "key":
                    Press(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "click":
                    Press(KeyCode.Mouse0);
                    break;
                case "rclick":
                    Press(KeyCode.Mouse1);
                    break;
                case "wait":
                    for (int frames = (int)Math.Round(Number(words[1]) / FrameTime); frames > 0; frames--)
                    {
                        Engine.Step(FrameTime);
                    }
                    break;
                case "look":
                    Console.WriteLine(Engine.Screen());
                    break;
                case "tune":
                    var fields = CableRendererReflectionHelper.GetFields(scene.cable, new[] { words[1] });
                    if (fields.Length == 0)
                    {
                        Console.WriteLine("the cable has no field " + words[1]);
                        break;
                    }
                    CableRendererReflectionHelper.IncreaseValue(fields[0], scene.cable, Number(words[2]), Number(words[3]), Number(words[4]));
                    Console.WriteLine(words[1] + " = " + Convert.ToString(fields[0].GetValue(scene.cable), CultureInfo.InvariantCulture));
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            Console.WriteLine("can't read: " + line);
        }
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    private static void Press(KeyCode key)
    {
        Input.Press(key);
        Engine.Step(FrameTime);
    }
}
