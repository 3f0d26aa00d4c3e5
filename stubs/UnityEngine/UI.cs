// Stands in for the Unity engine's UI: each change prints what it shows.
using System;

namespace UnityEngine.UI;

public class Text : Component
{
    string shown;

    public string text
    {
        get { return shown; }
        set { shown = value; Console.WriteLine(gameObject.name + ": " + value); }
    }
}

public class Slider : Component
{
    float current;
    public float maxValue;

    public float value
    {
        get { return current; }
        set { current = value; Console.WriteLine(gameObject.name + ": " + value + "/" + maxValue); }
    }
}
