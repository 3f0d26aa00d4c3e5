// Stands in for the Unity engine: its objects and the frame loop that runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine;

public class GameObject
{
    public string name;
    public Transform transform;
    List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        if (component is MonoBehaviour behaviour) Application.added.Add(behaviour);
        return component;
    }

    public T GetComponent<T>() where T : Component
    {
        return (T)components.Find(c => c is T);
    }

    /// <summary>
    /// Only prints; unlike Unity, it neither activates nor deactivates anything, so a hidden
    /// object's behaviours still get Update.
    /// </summary>
    public void SetActive(bool value)
    {
        Console.WriteLine(name + (value ? " shown" : " hidden"));
    }
}

public class Component
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
}

public class Transform : Component
{
    public Quaternion rotation = new Quaternion(0f, 0f, 0f, 1f);
}

public class MonoBehaviour : Component
{
    public void StartCoroutine(IEnumerator routine)
    {
        Application.Step(routine);
    }
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public class WaitForSeconds
{
    public float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w)
    {
        this.x = x; this.y = y; this.z = z; this.w = w;
    }

    public static Quaternion Euler(float x, float y, float z)
    {
        Quaternion Turn(float angle, float i, float j, float k)
        {
            var half = angle * Math.PI / 360;
            var s = (float)Math.Sin(half);
            return new Quaternion(i * s, j * s, k * s, (float)Math.Cos(half));
        }
        return Turn(y, 0, 1, 0) * Turn(x, 1, 0, 0) * Turn(z, 0, 0, 1);
    }

    public static Quaternion operator *(Quaternion a, Quaternion b)
    {
        return new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }
}

public static class Screen
{
    /// <summary>
    /// Only prints the size; Unity would resize the window, and fullscreen is ignored here.
    /// </summary>
    public static void SetResolution(int width, int height, bool fullscreen)
    {
        Console.WriteLine("Resolution " + width + "x" + height);
    }
}

public static class JsonUtility
{
    public static string ToJson(object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }

    public static T FromJson<T>(string json)
    {
        var obj = (T)FormatterServices.GetUninitializedObject(typeof(T));
        JsonConvert.PopulateObject(json, obj);
        return obj;
    }
}

public static class Application
{
    internal static List<MonoBehaviour> added = new List<MonoBehaviour>();
    static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    static Dictionary<IEnumerator, Func<bool>> routines = new Dictionary<IEnumerator, Func<bool>>();
    static Stopwatch clock = Stopwatch.StartNew();
    static int frame;
    static double time;
    static bool quit;

    /// <summary>
    /// Only prints; unlike Unity, no browser opens.
    /// </summary>
    public static void OpenURL(string url)
    {
        Console.WriteLine("Open URL " + url);
    }

    /// <summary>
    /// Unlike Unity, which ends the player, this only sets a flag; Run then stops, clears all
    /// behaviours and coroutines, and returns true.
    /// </summary>
    public static void Quit()
    {
        Console.WriteLine("Quit");
        quit = true;
    }

    /// <summary>
    /// Not a Unity member: each frame starts new behaviours, updates all of them and resumes
    /// coroutines whose wait is over, until Quit or until nothing waits to start or resume.
    /// </summary>
    public static bool Run()
    {
        while (!quit && (added.Count > 0 || routines.Count > 0))
        {
            frame++;
            time = clock.Elapsed.TotalSeconds;
            var starting = added.ToArray();
            added.Clear();
            behaviours.AddRange(starting);
            foreach (var behaviour in starting) Call(behaviour, "Start");
            foreach (var behaviour in behaviours.ToArray()) Call(behaviour, "Update");
            foreach (var routine in routines.ToArray())
            {
                if (routine.Value())
                {
                    routines.Remove(routine.Key);
                    Step(routine.Key);
                }
            }
            Thread.Sleep(10);
        }
        if (!quit) return false;
        added.Clear();
        behaviours.Clear();
        routines.Clear();
        quit = false;
        return true;
    }

    static void Call(MonoBehaviour behaviour, string name)
    {
        try
        {
            behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }
        catch (TargetInvocationException e)
        {
            Console.WriteLine(e.InnerException);
        }
    }

    internal static void Step(IEnumerator routine)
    {
        try
        {
            if (!routine.MoveNext()) return;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            return;
        }
        var yielded = routine.Current;
        var since = frame;
        var start = time;
        Func<bool> ready = () => frame > since;
        if (yielded is WaitForSeconds wait) ready = () => time - start >= wait.seconds;
        if (yielded is Task request) ready = () => request.IsCompleted;
        routines[routine] = ready;
    }
}
