// The start: a console host that does the engine's part. It registers the prefabs and scenes, loads
// MainMenu, then runs one typed command a line until the input ends.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// One frame's length in seconds; every command that steps the scene advances it by this much,
    /// and wait turns its seconds into a count of these frames.
    /// </summary>
    public const float FrameTime = 1 / 60f;

    public static void Main()
    {
        Scenes.Register();
        Host.Load("MainMenu");
        Console.WriteLine("Commands: load SCENE, wait SECONDS, click X Y, tap X Y, press NAME [N], look");
        string line;
        while ((line = Console.ReadLine()) != null)
            Console.Write(Run(line));
    }

    /// <summary>
    /// Runs one command and returns what it prints. Input and presses take one frame.
    /// </summary>
    public static string Run(string line)
    {
        // Empty entries are dropped, so a blank or all-space line gives an empty array,
        // FirstOrDefault gives null, and the case null returns nothing without stepping a frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case null:
                    return "";
                case "look":
                    return Look();
                case "load":
                    if (!Host.HasScene(words[1]))
                        return $"No scene named {words[1]}\n";
                    Host.Load(words[1]);
                    return "";
                case "wait":
                    // Seconds are rounded to whole frames: wait 0.5 gives 0.5 / (1/60) = 30 steps,
                    // while wait 0.001 rounds to 0 and a negative value falls below zero, so
                    // neither steps at all.
                    for (int frames = (int)Math.Round(Number(words[1]) / FrameTime); frames > 0; frames--)
                        Host.Step(FrameTime);
                    return "";
                case "click":
                    Host.Click(new Vector3(Number(words[1]), Number(words[2])));
                    break;
                case "tap":
                    Host.Touches(new Touch { position = new Vector2(Number(words[1]), Number(words[2])), phase = TouchPhase.Ended });
                    break;
                case "press":
                    // Picks the Nth active object with that name in Host.Objects order, N counting
                    // from 1 and defaulting to the first; press StartButton 0 asks for index -1,
                    // which ElementAtOrDefault answers with null, so it reports no such object.
                    GameObject target = Host.Objects().Where(g => g.name == words[1] && g.activeInHierarchy)
                        .ElementAtOrDefault(words.Length > 2 ? int.Parse(words[2]) - 1 : 0);
                    if (target == null)
                        return $"No active object named {words[1]}{(words.Length > 2 ? " number " + words[2] : "")}\n";
                    Host.Press(target);
                    break;
                default:
                    return $"Unknown command: {line}\n";
            }
            // Only click, tap and press break out to here, so each input gets exactly one frame in
            // which it is handled.
            Host.Step(FrameTime);
            return "";
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            return $"Bad command: {line}\n";
        }
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// The active objects, each under its parent.
    /// </summary>
    private static string Look()
    {
        var text = new StringBuilder($"Scene {Host.Scene}\n");
        // Roots are the objects with no parent; Print itself skips the inactive ones.
        foreach (GameObject root in Host.Objects().Where(g => g.transform.parent == null))
            Print(root.transform, "", text);
        return text.ToString();
    }

    private static void Print(Transform t, string indent, StringBuilder text)
    {
        GameObject g = t.gameObject;
        // Returning here also leaves out every child, so a hidden window hides its whole subtree
        // even when the children are active themselves.
        if (!g.activeSelf)
            return;
        text.Append(indent + g.name);
        // The test uses the local position but prints the world position, so a child at its
        // parent's origin prints no position even when the parent has been moved.
        if (!t.localPosition.Equals(Vector3.zero))
            text.Append($" at {t.position}");
        if (g.GetComponent<Text>() is Text label)
            text.Append($" \"{label.text}\"");
        if (g.GetComponent<Button>() is Button button && !button.interactable)
            text.Append(" (can't be pressed)");
        Graphic graphic = g.GetComponent<Graphic>();
        SpriteRenderer sprite = g.GetComponent<SpriteRenderer>();
        if ((graphic as Image)?.sprite is Sprite picture)
            text.Append($" sprite {picture.name}");
        // The colour comes from an enabled Graphic, else a SpriteRenderer, else white, and only
        // non-white colours print; a HeroSlot whose highlight Image is still disabled shows no
        // colour, and once enabled shows (1, 0.9, 0.2).
        Color color = graphic != null && graphic.enabled ? graphic.color : sprite?.color ?? Color.white;
        if (!color.Equals(Color.white))
            text.Append($" colour {color}");
        if (!t.localScale.Equals(Vector3.one))
            text.Append($" scale {t.localScale}");
        text.AppendLine();
        for (int i = 0; i < t.childCount; i++)
            Print(t.GetChild(i), indent + "  ", text);
    }
}
