// Stand-in for the Unity engine: the members that src/ calls, a frame loop and box physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class SerializeField : Attribute
{
}

public class Object
{
    internal static readonly List<GameObject> all = new();

    /// <summary>
    /// Removes the object from the list at once; Unity delays destruction until after the current
    /// Update loop.
    /// </summary>
    public static void Destroy(GameObject obj) => all.Remove(obj);
    public static void DontDestroyOnLoad(GameObject target) => target.kept = true;
    public static T[] FindObjectsOfType<T>() => all.SelectMany(o => o.components).OfType<T>().ToArray();
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal bool kept;
    public readonly Transform transform;

    public GameObject()
    {
        transform = AddComponent<Transform>();
        all.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public bool TryGetComponent<T>(out T component)
    {
        component = components.OfType<T>().FirstOrDefault();
        return component != null;
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;

    public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
}

public class Transform : Component
{
    /// <summary>
    /// A Vector2 field here, so its parts can be assigned directly; in Unity position is a Vector3
    /// property that must be set as a whole.
    /// </summary>
    public Vector2 position;
    public Vector3 localScale = new(1, 1, 1);
}

public class MonoBehaviour : Component
{
    internal bool started;

    public void StartCoroutine(IEnumerator routine) => Engine.Run(routine);
}

public class Collider2D : Component
{
    public Vector2 size;
    public bool isTrigger;

    // How far the other box, moved by offset, overlaps this one on each axis.
    internal Vector2 Overlap(Collider2D other, Vector2 offset)
    {
        Vector2 d = transform.position - other.transform.position - offset;
        return new((size.x + other.size.x) / 2 - Mathf.Abs(d.x), (size.y + other.size.y) / 2 - Mathf.Abs(d.y));
    }
}

public class Collision2D
{
    public Vector2 relativeVelocity;
}

public struct RaycastHit2D
{
    public Transform transform;

    public static implicit operator bool(RaycastHit2D hit) => hit.transform != null;
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float gravityScale = 1;
    private HashSet<Collider2D> touching = new();

    private Collider2D Box => gameObject.components.OfType<Collider2D>().First();
    private IEnumerable<Collider2D> Others => FindObjectsOfType<Collider2D>().Where(c => c.gameObject != gameObject);

    public int Cast(Vector2 direction, RaycastHit2D[] results, float distance)
    {
        Collider2D[] hits = Others.Where(c => Depth(c.Overlap(Box, direction * distance)) > 0)
            .OrderByDescending(c => Depth(c.Overlap(Box, Vector2.zero))).Take(results.Length).ToArray();
        for (int i = 0; i < hits.Length; i++)
            results[i] = new RaycastHit2D { transform = hits[i].transform };
        return hits.Length;
    }

    internal void Step()
    {
        velocity += Vector2.down * (9.81f * gravityScale * Time.deltaTime);
        transform.position += velocity * Time.deltaTime;
        HashSet<Collider2D> now = new();
        foreach (Collider2D other in Others)
        {
            Vector2 overlap = other.Overlap(Box, Vector2.zero);
            if (Depth(overlap) <= 0)
                continue;
            now.Add(other);
            bool enter = !touching.Contains(other);
            if (other.isTrigger)
            {
                if (enter)
                {
                    Engine.Send(gameObject, "OnTriggerEnter2D", other);
                    Engine.Send(other.gameObject, "OnTriggerEnter2D", Box);
                }
                continue;
            }
            Collision2D collision = new() { relativeVelocity = velocity };
            // Pushed back out on the axis of least overlap, where it stops.
            Vector2 at = other.transform.position, away = transform.position - at, reach = (Box.size + other.size) * 0.5f;
            if (overlap.x < overlap.y)
                (transform.position.x, velocity.x) = (at.x + Mathf.Sign(away.x) * reach.x, 0);
            else
                (transform.position.y, velocity.y) = (at.y + Mathf.Sign(away.y) * reach.y, 0);
            Engine.Send(gameObject, enter ? "OnCollisionEnter2D" : "OnCollisionStay2D", collision);
        }
        touching = now;
    }

    // Above 0 where boxes touch; the nearest have the most.
    private static float Depth(Vector2 overlap) => MathF.Min(overlap.x, overlap.y);
}

public class Animator : Component
{
    private readonly Dictionary<string, object> values = new();

    public void SetBool(string name, bool value) => values[name] = value;
    public void SetFloat(string name, float value) => values[name] = value;
    /// <summary>
    /// A name never set throws here; Unity's Animator logs a warning and returns false for a
    /// missing parameter.
    /// </summary>
    public bool GetBool(string name) => (bool)values[name];
    public float GetFloat(string name) => (float)values[name];
}

public enum KeyCode
{
    Space,
    R,
    LeftShift,
    LeftArrow,
    RightArrow,
    UpArrow,
    DownArrow
}

public static class Input
{
    // Set by the host each frame.
    public static HashSet<KeyCode> keys = new();
    internal static HashSet<KeyCode> last = new();

    public static bool GetKey(KeyCode key) => keys.Contains(key);
    public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !last.Contains(key);
    /// <summary>
    /// Only arrow keys count, and any name other than Horizontal reads the up and down arrows;
    /// Unity throws for an axis that is not set up.
    /// </summary>
    public static float GetAxisRaw(string axisName) => axisName == "Horizontal"
        ? Axis(KeyCode.RightArrow, KeyCode.LeftArrow) : Axis(KeyCode.UpArrow, KeyCode.DownArrow);

    private static float Axis(KeyCode positive, KeyCode negative) => (GetKey(positive) ? 1 : 0) - (GetKey(negative) ? 1 : 0);
}

public struct Vector2
{
    public float x;
    public float y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);

    public static Vector2 zero => new(0, 0);
    public static Vector2 down => new(0, -1);
    public Vector2 normalized => x == 0 && y == 0 ? zero : this * (1 / MathF.Sqrt(x * x + y * y));

    public static Vector2 operator *(Vector2 v, float d) => new(v.x * d, v.y * d);
    public static Vector2 operator *(float d, Vector2 v) => v * d;
    public static Vector2 operator -(Vector2 v) => v * -1;
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => a + -b;

    public override string ToString() => $"({x:F2}, {y:F2})";
}

public struct Vector3
{
    public float x;

    /// <summary>
    /// y and z are dropped, so only x of localScale is kept; Unity's Vector3 keeps all three.
    /// </summary>
    public Vector3(float x, float y, float z) => this.x = x;
}

public static class Mathf
{
    public static int FloorToInt(float f) => (int)MathF.Floor(f);
    public static float Sign(float f) => f >= 0 ? 1 : -1;
    public static float Abs(float f) => MathF.Abs(f);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.Error.WriteLine(message);
}

public static class Time
{
    /// <summary>
    /// Fixed at one sixtieth of a second, so every frame advances alike; in Unity it is the
    /// measured length of the last frame.
    /// </summary>
    public static float deltaTime => 1 / 60f;
}

public class WaitForSeconds
{
    public readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

// The engine's frame loop: the host calls Frame once a frame.
public static class Engine
{
    private static readonly List<IEnumerator<bool>> routines = new();

    internal static void Run(IEnumerator steps)
    {
        if (steps.MoveNext())
            routines.Add(Frames(steps));
    }

    // One step a frame while the routine waits, then it runs on to its next wait.
    private static IEnumerator<bool> Frames(IEnumerator steps)
    {
        do
            for (float wait = steps.Current is WaitForSeconds w ? w.seconds : Time.deltaTime; wait > 0.001f; wait -= Time.deltaTime)
                yield return true;
        while (steps.MoveNext());
    }

    public static void Frame()
    {
        MonoBehaviour[] scripts = Object.FindObjectsOfType<MonoBehaviour>();
        foreach (MonoBehaviour script in scripts.Where(s => !s.started))
        {
            script.started = true;
            Call(script, "Start");
        }
        foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            body.Step();
        foreach (MonoBehaviour script in scripts)
            Call(script, "Update");
        routines.RemoveAll(r => !r.MoveNext());
        Input.last = new(Input.keys);
        SceneManagement.SceneManager.LoadPending();
    }

    internal static void Send(GameObject target, string message, object argument)
    {
        foreach (MonoBehaviour script in target.components.OfType<MonoBehaviour>())
            Call(script, message, argument);
    }

    // Messages are found by name, private ones included.
    private static void Call(MonoBehaviour script, string message, params object[] arguments) =>
        script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(script, arguments);
}
