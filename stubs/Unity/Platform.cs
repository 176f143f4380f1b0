// Stands in for the Unity engine (part 4: time, input, logging, PlayerPrefs and the clipboard).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Real seconds since the last frame.</summary>
        public static float deltaTime { get; internal set; }
        /// <summary>Seconds since start, as of this frame's beginning.</summary>
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        BackQuote = 96,
    }

    public static class Input
    {
        public static Vector3 mousePosition => new Vector3(0, 0, 0);
        /// <summary>True during the frame after Runner.PressKey(key).</summary>
        public static bool GetKeyDown(KeyCode key) => Runner.keysDown.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("WARNING: " + message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
    }

    /// <summary>Kept in a JSON file (FilePath), read on first use and written on Save().</summary>
    public static class PlayerPrefs
    {
        static string filePath = "playerprefs.json";
        static Dictionary<string, object> data;

        public static string FilePath
        {
            get => filePath;
            set
            {
                filePath = value;
                data = null;
            }
        }

        static Dictionary<string, object> Data => data ?? (data = File.Exists(filePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(filePath)) ?? new Dictionary<string, object>()
            : new Dictionary<string, object>());

        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Data[key] = value ?? "";
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
        public static void SetInt(string key, int value) => Data[key] = value;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) => Data.Remove(key);
        public static void Save() => File.WriteAllText(filePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
    }

    public static class GUIUtility
    {
        /// <summary>An in-process clipboard.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}
