// Stand-in for the rest of the UnityEngine engine that the scripts call: math types, plain
// components, settings, PlayerPrefs in memory, Application, the Social sign-in and WWW.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine {
  public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 up => new Vector3(0, 1, 0);
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
      var way = target - current;
      var distance = way.magnitude;
      return distance <= maxDistanceDelta ? target : current + way * (maxDistanceDelta / distance);
    }

    public override string ToString() => FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1})");
  }

  /// <summary>Kept as Euler angles.</summary>
  public struct Quaternion {
    public Vector3 eulerAngles;
    public static Quaternion identity => default(Quaternion);
    public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };
    public static Quaternion Euler(float x, float y, float z) => Euler(new Vector3(x, y, z));
  }

  public class Material : Object { }
  public class GUISkin : Object { }
  public class Renderer : Behaviour { }
  public class MeshRenderer : Renderer { }
  public class Collider : Behaviour { }
  public class AudioListener : Behaviour { }
  public class AudioSource : Behaviour { }

  public struct RaycastHit {
    public Collider collider;
  }

  public class Camera : Behaviour {
    /// <summary>The camera of the active object tagged MainCamera.</summary>
    public static Camera main {
      get {
        foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
          if (go.GetComponent<Camera>() != null) return go.GetComponent<Camera>();
        return null;
      }
    }
  }

  public static class RenderSettings {
    public static Material skybox;
  }

  public static class Random {
    static readonly System.Random Generator = new System.Random();
    public static float value => (float)Generator.NextDouble();
    /// <summary>Leaves out max.</summary>
    public static int Range(int min, int max) => Generator.Next(min, Math.Max(min, max));
    public static float Range(float min, float max) => min + (max - min) * value;
  }

  public static class Time {
    /// <summary>The host runs frames of 1/30 s.</summary>
    public static float deltaTime = 1f / 30;
  }

  public static class Debug {
    public static void Log(object message) => Engine.Print(message?.ToString());
    public static void LogError(object message) => Engine.Print("error: " + message);
  }

  /// <summary>Kept in memory for the run.</summary>
  public static class PlayerPrefs {
    static readonly Dictionary<string, string> Values = new Dictionary<string, string>();
    public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var value) ? value : defaultValue;
    public static void SetString(string key, string value) => Values[key] = value;
    public static bool HasKey(string key) => Values.ContainsKey(key);
    /// <summary>
    /// Save does nothing here because the values live only in memory for the run, unlike Unity,
    /// which writes them to disk.
    /// </summary>
    public static void Save() { }
    public static void DeleteAll() => Values.Clear();
  }

  public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

  public static class Application {
    public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
    /// <summary>The scene is loaded at the end of this frame.</summary>
    public static void LoadLevel(string name) => Engine.NextScene = name;
    /// <summary>
    /// OpenURL only prints the address, unlike Unity, which opens it in the browser.
    /// </summary>
    public static void OpenURL(string url) => Engine.Print("open " + url);
  }

  /// <summary>Stand-in for the sign-in service: never signed in, and every callback gets false.</summary>
  public static class Social {
    public static readonly LocalUser localUser = new LocalUser();
    public static void ReportScore(long score, string board, Action<bool> callback) => callback(false);
    public static void ShowLeaderboardUI() { }
  }

  public class LocalUser {
    public bool authenticated => false;
    public void Authenticate(Action<bool> callback) => callback(false);
  }

  /// <summary>A blocking HTTP GET: done when made.</summary>
  public class WWW {
    static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };
    public readonly string text;
    public readonly string error;
    /// <summary>
    /// isDone is always true because the constructor blocks until the response arrives, unlike
    /// Unity's WWW, which fetches in the background and reports false until it is done.
    /// </summary>
    public bool isDone => true;

    public WWW(string url) {
      try {
        var response = Client.GetAsync(url).Result;
        text = response.Content.ReadAsStringAsync().Result;
        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
      } catch (Exception e) {
        error = e.GetBaseException().Message;
      }
    }
  }
}
