// The host's part: builds the scenes in code and plays frames of key input from standard input.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Reads one command a line until input ends and prints the state after each, so a whole run
    /// can be scripted through standard input.
    /// </summary>
    public static void Main()
    {
        Start();
        for (string line; (line = Console.ReadLine()) != null;)
            Console.WriteLine(Play(line));
    }

    public static void Start()
    {
        // List order gives the build indices 0 to 3 that LoadScene(int) uses; the two levels
        // differ only in the value handed to their flag.
        SceneManager.scenes = new()
        {
            ("Level 1", () => Level(1)),
            ("Level 2", () => Level(-1)),
            ("Waiting Scene", () => Display<End>("prefixText", "Level")),
            ("Congrats", () => Display<End>("prefixText", "Congratulations!"))
        };
        SceneManager.LoadScene(0);
        // LoadScene only records the index; loading it here builds Level 1 before the first frame
        // instead of at that frame's end.
        SceneManager.LoadPending();
    }

    public static string Play(string line)
    {
        string[] words = line.Split(' ');
        // NextLevel calls the first End found, before any frame runs; with no End in the scene the
        // [0] index throws. It has no words after the first, so no key is held.
        if (line == "NextLevel")
            Object.FindObjectsOfType<End>()[0].NextLevel();
        Input.keys = words.Skip(1).Select(Enum.Parse<KeyCode>).ToHashSet();
        // Runs the given count of frames, or one for NextLevel; "10 LeftArrow" holds LeftArrow for
        // all 10 frames.
        for (int i = line == "NextLevel" ? 1 : int.Parse(words[0]); i > 0; i--)
            Engine.Frame();
        string shown = SceneManager.GetActiveScene().name;
        foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            shown += $" player {body.transform.position} velocity {body.velocity}";
        foreach (TMP_Text text in Object.FindObjectsOfType<TMP_Text>().Where(t => t.enabled))
            shown += " | " + text.text.Replace('\n', ' ');
        return shown;
    }

    private static void Level(int nextSceneIndex)
    {
        Box(0, -1, 30, 2, false, Tag.Tags.Solid);
        Box(-4, 1, 1, 2, false, Tag.Tags.Solid);
        Add<Flag>(Box(-8, 1, 1, 2, true), "nextSceneIndex", nextSceneIndex);
        Box(5, 0.25f, 1, 0.5f, true, Tag.Tags.Spike);
        Display<Timer>();
        GameObject player = Box(0, 0.5f, 1, 1, false, Tag.Tags.Player);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();
        Add<PlayerController>(player, "movementSpeed", 6f, "jumpPower", 10f, "gravity", 3f, "jumpGravity", 1.5f,
            "dashSpeed", 18f, "dashTime", 0.15f, "dashDelay", 0.05f, "maxDashes", 1);
    }

    private static void Display<T>(params object[] fields) where T : Component, new()
    {
        GameObject display = new GameObject();
        // The new TMP_Text goes on the same object and into T's "text" field as one more
        // name–value pair.
        Add<T>(display, fields.Append("text").Append(display.AddComponent<TMP_Text>()).ToArray());
    }

    private static GameObject Box(float x, float y, float width, float height, bool isTrigger, params Tag.Tags[] tags)
    {
        GameObject box = new GameObject();
        box.transform.position = new Vector2(x, y);
        Collider2D collider = box.AddComponent<Collider2D>();
        (collider.size, collider.isTrigger) = (new Vector2(width, height), isTrigger);
        box.AddComponent<Tag>().tags.AddRange(tags);
        return box;
    }

    // Sets serialized fields by name, as the engine's scene loading does.
    private static T Add<T>(GameObject target, params object[] fields) where T : Component, new()
    {
        T component = target.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        return component;
    }
}
