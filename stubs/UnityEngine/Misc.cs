// Stand-in for Unity's UnityEngine (the engine is not rebuilt here): Debug, Time, SpriteRenderer, Sprite, Animator.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = EngineHost.DeltaTime;
        public static float timeScale = 1;
        public static int frameCount { get; internal set; }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder, sortingLayerID;
    }

    public class Animator : Behaviour
    {
        List<string> trueBools = new List<string>();
        public float speed = 1;
        /// <summary>
        /// Only records which bools are true; unlike Unity's Animator, no controller state or
        /// animation is driven.
        /// </summary>
        public void SetBool(string name, bool value) { trueBools.Remove(name); if (value) trueBools.Add(name); }
    }
}
