// Stand-in for the Unity engine (UnityEngine): vectors, rotations and the static services (time, input,
// screen, XR, random numbers, logging, preferences, JSON) that the app calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 one => new Vector3(1, 1, 1);

        internal N.Vector3 Numeric => new N.Vector3(x, y, z);

        internal static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => From(a.Numeric + b.Numeric);

        public static Vector3 operator -(Vector3 a, Vector3 b) => From(a.Numeric - b.Numeric);

        public static Vector3 operator *(Vector3 a, float d) => From(a.Numeric * d);

        /// <summary>
        /// Trailing zeros are dropped, giving (0, 0, 2.04) or (0, -100, 0), unlike Unity, which
        /// prints each component with a fixed count of decimals.
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z);
    }

    public struct Quaternion
    {
        private const float DEG_TO_RAD = MathF.PI / 180f;

        public float x;
        public float y;
        public float z;
        public float w;

        private Quaternion(N.Quaternion q)
        {
            x = q.X;
            y = q.Y;
            z = q.Z;
            w = q.W;
        }

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

        private N.Quaternion Numeric => new N.Quaternion(x, y, z, w);

        /// <summary>
        /// Degrees; rotates about z, then x, then y, as the engine does.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * DEG_TO_RAD, x * DEG_TO_RAD, z * DEG_TO_RAD));

        public Vector3 eulerAngles
        {
            get
            {
                var pitch = MathF.Asin(Math.Clamp(2f * (w * x - y * z), -1f, 1f));
                var yaw = MathF.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y));
                var roll = MathF.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z));
                return new Vector3(Degrees(pitch), Degrees(yaw), Degrees(roll));
            }
        }

        private static float Degrees(float radians) => (radians / DEG_TO_RAD + 360f) % 360f;

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) =>
            new Quaternion(N.Quaternion.Slerp(a.Numeric, b.Numeric, Math.Clamp(t, 0f, 1f)));

        public static Quaternion Inverse(Quaternion rotation) => new Quaternion(N.Quaternion.Inverse(rotation.Numeric));

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.Numeric * b.Numeric);

        public static Vector3 operator *(Quaternion rotation, Vector3 point) => Vector3.From(N.Vector3.Transform(point.Numeric, rotation.Numeric));
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        public static int Range(int min, int max) => _random.Next(min, max);
    }

    public static class Time
    {
        /// <summary>
        /// Always the fixed frame time, unlike Unity, where deltaTime is the measured length of the
        /// last frame.
        /// </summary>
        public static float deltaTime => EngineHost.FRAME_TIME;
    }

    public static class Input
    {
        /// <summary>
        /// Button 0 is the viewer's trigger, held or let go by the player.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && EngineHost.TriggerHeld;
    }

    public enum ScreenOrientation
    {
        Portrait,
        LandscapeLeft
    }

    public static class Screen
    {
        public static ScreenOrientation orientation { get; set; }
    }

    public static class Application
    {
        /// <summary>
        /// Only prints the URL, unlike Unity, which hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("Opening " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>
    /// Kept in the file that the PLAYER_PREFS setting names (PlayerPrefs.json by default), so that it
    /// lasts between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string FilePath => Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? "PlayerPrefs.json";

        public static bool HasKey(string key) => Load().ContainsKey(key);

        public static string GetString(string key) => Load().TryGetValue(key, out var value) ? value : string.Empty;

        public static void SetString(string key, string value) => Change(prefs => prefs[key] = value);

        public static void DeleteKey(string key) => Change(prefs => prefs.Remove(key));

        private static Dictionary<string, string> Load() =>
            File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();

        /// <summary>
        /// Each SetString or DeleteKey reads and rewrites the whole file at once, unlike Unity,
        /// which keeps changes in memory until PlayerPrefs.Save or quitting.
        /// </summary>
        private static void Change(Action<Dictionary<string, string>> change)
        {
            var prefs = Load();
            change(prefs);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// Fills the public fields of T; throws on text that isn't JSON.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, _options);
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        /// <summary>
        /// VR mode.
        /// </summary>
        public static bool enabled { get; set; }
    }
}
