// Stand-in for the UnityEngine game engine, which can't be had here: objects, components, the
// scene registry and the frame loop with coroutines, so that the game's scripts run in a console.
// It draws nothing; what the screen would show is printed through Engine.Print.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  /// <summary>
  /// The scenes by name, the objects of the loaded scene and the frame loop. A frame runs Awake, then
  /// Start, then Update for the enabled behaviours of active objects; then the coroutines whose wait
  /// is over; then the Destroy calls that are due; then the scene that LoadLevel asked for.
  /// </summary>
  public static class Engine {
    public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
    public static readonly List<GameObject> Objects = new List<GameObject>();
    public static readonly HashSet<GameObject> Kept = new HashSet<GameObject>();
    public static readonly List<string> Printed = new List<string>();
    public static string Scene;
    internal static string NextScene;
    internal static int FrameCount;
    internal static double Time;
    internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
    internal static readonly List<KeyValuePair<GameObject, double>> Destroys = new List<KeyValuePair<GameObject, double>>();
    static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
    static bool _loading;

    /// <summary>What the screen would show; nothing is printed while a scene is being built.</summary>
    public static void Print(string line) {
      if (_loading) return;
      Printed.Add(line);
      Console.WriteLine(line);
    }

    /// <summary>Every object not kept by DontDestroyOnLoad goes, and the scene's builder runs.</summary>
    public static void Load(string name) {
      Print("scene " + name);
      foreach (var go in Objects.ToArray())
        if (!Kept.Contains(go.transform.root.gameObject)) Remove(go);
      Scene    = name;
      _loading = true;
      try { Scenes[name](); } finally { _loading = false; }
    }

    public static void Frame() {
      FrameCount++;
      Time += UnityEngine.Time.deltaTime;
      var behaviours = Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
      foreach (var b in behaviours.Where(b => !b.awoken)) { b.awoken = true; Call(b, "Awake"); }
      foreach (var b in behaviours.Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
      foreach (var b in behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy)) Call(b, "Update");
      foreach (var c in Coroutines.ToArray())
        if (!c.done && c.Ready()) c.Step();
      Coroutines.RemoveAll(c => c.done);
      foreach (var due in Destroys.Where(d => d.Value <= Time).ToList()) {
        Destroys.Remove(due);
        Remove(due.Key);
      }
      if (NextScene == null) return;
      var next = NextScene;
      NextScene = null;
      Load(next);
    }

    /// <summary>Takes an object and its children out of the scene and ends their coroutines.</summary>
    internal static void Remove(GameObject go) {
      if (!Objects.Remove(go)) return;
      Kept.Remove(go);
      go.transform.parent = null;
      foreach (var c in Coroutines)
        if (c.owner.gameObject == go) c.done = true;
      foreach (Transform child in go.transform) Remove(child.gameObject);
    }

    /// <summary>Calls the named method, private too, with the value where it takes one.</summary>
    internal static bool Call(Component target, string name, object value = null) {
      var key = (target.GetType(), name);
      if (!Methods.TryGetValue(key, out var method))
        Methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      if (method == null) return false;
      var arguments = method.GetParameters().Length == 1 ? new[] { value } : null;
      method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
      return true;
    }

    /// <summary>Takes a prefab out of the scene: nothing updates or finds it until it is cloned.</summary>
    public static GameObject Prefab(GameObject go) {
      foreach (var t in go.transform.Tree()) Objects.Remove(t.gameObject);
      return go;
    }

    /// <summary>The name, and the position where it is not the origin.</summary>
    public static string Describe(GameObject go) {
      var position = go.transform.position;
      return go.name + (position.magnitude > 0 ? " at " + position : "");
    }
  }

  public class Object {
    public virtual string name { get; set; }

    public static T Instantiate<T>(T original) where T : Object {
      return Clone(original, null);
    }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
      return Clone(original, t => { t.position = position; t.rotation = rotation; });
    }

    /// <summary>Copies the object with its children and components; references inside the copied
    /// tree are pointed at the copies.</summary>
    static T Clone<T>(T original, Action<Transform> place) where T : Object {
      var source = original as GameObject ?? ((Component)(Object)original).gameObject;
      var map    = new Dictionary<Object, Object>();
      var copy   = Copy(source, map);
      copy.name  = source.name + "(Clone)";
      foreach (var component in map.Values.OfType<Component>())
        foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
          if (field.GetValue(component) is Object value && map.TryGetValue(value, out var mapped))
            field.SetValue(component, mapped);
      place?.Invoke(copy.transform);
      Engine.Print(Engine.Describe(copy) + " appears");
      return (T)map[original];
    }

    static GameObject Copy(GameObject source, Dictionary<Object, Object> map) {
      var copy = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
      map[source] = copy;
      map[source.transform] = copy.transform;
      copy.transform.localPosition = source.transform.localPosition;
      copy.transform.rotation      = source.transform.rotation;
      foreach (var component in source.components.Where(c => !(c is Transform)))
        map[component] = component.CopyTo(copy);
      foreach (Transform child in source.transform)
        Copy(child.gameObject, map).transform.parent = copy.transform;
      return copy;
    }

    public static void Destroy(Object obj, float t = 0f) {
      if (obj is GameObject go)
        Engine.Destroys.Add(new KeyValuePair<GameObject, double>(go, Engine.Time + t));
    }

    public static void DontDestroyOnLoad(Object target) {
      Engine.Kept.Add(((GameObject)target).transform.root.gameObject);
    }
  }

  public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

  public sealed class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    public string tag = "Untagged";
    public Transform transform { get; }
    public bool activeSelf { get; internal set; } = true;

    /// <summary>A new object is in the scene; Engine.Prefab takes a prefab out again.</summary>
    public GameObject(string name) {
      this.name = name;
      transform = AddComponent<Transform>();
      Engine.Objects.Add(this);
    }

    public GameObject gameObject => this;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) {
      if (value && !activeSelf && Engine.Objects.Contains(this)) Engine.Print(Engine.Describe(this) + " appears");
      activeSelf = value;
    }

    public T AddComponent<T>() where T : Component, new() {
      var component = new T { gameObject = this };
      components.Add(component);
      return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
    public T[] GetComponentsInChildren<T>() => transform.Tree().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

    public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();

    /// <summary>Calls every method of that name on the object's components.</summary>
    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
      var received = false;
      foreach (var component in components.ToArray())
        received |= Engine.Call(component, methodName, value);
      if (!received && options == SendMessageOptions.RequireReceiver)
        Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);

    internal Component CopyTo(GameObject owner) {
      var copy = (Component)MemberwiseClone();
      copy.gameObject = owner;
      if (copy is MonoBehaviour behaviour) behaviour.awoken = behaviour.started = false;
      owner.components.Add(copy);
      return copy;
    }
  }

  public class Behaviour : Component {
    public bool enabled = true;
  }

  public class MonoBehaviour : Behaviour {
    internal bool awoken, started;

    /// <summary>Runs the routine to its first yield at once; the frame loop goes on with it.</summary>
    public Coroutine StartCoroutine(IEnumerator routine) {
      var coroutine = new Coroutine { owner = this, routine = routine };
      Engine.Coroutines.Add(coroutine);
      coroutine.Step();
      return coroutine;
    }

    public void StopAllCoroutines() {
      foreach (var coroutine in Engine.Coroutines)
        if (coroutine.owner == this) coroutine.done = true;
    }
  }

  /// <summary>A yield of null waits a frame, WaitForSeconds that much game time, a Coroutine until
  /// it ends; a WWW is done when made, so it waits a frame.</summary>
  public sealed class Coroutine {
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal bool done;
    object _wait;
    int _frame;
    double _until;

    internal void Step() {
      if (!routine.MoveNext()) { done = true; return; }
      _wait  = routine.Current;
      _frame = Engine.FrameCount;
      _until = _wait is WaitForSeconds w ? Engine.Time + w.seconds - 1e-6 : 0;
    }

    internal bool Ready() => Engine.FrameCount > _frame && Engine.Time >= _until && !(_wait is Coroutine c && !c.done);
  }

  public sealed class WaitForSeconds {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  /// <summary>Positions are kept relative to the parent; rotation only turns, it does not move children.</summary>
  public sealed class Transform : Component, IEnumerable {
    Transform _parent;
    readonly List<Transform> _children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion rotation = Quaternion.identity;

    public Transform parent {
      get => _parent;
      set { _parent?._children.Remove(this); _parent = value; value?._children.Add(this); }
    }

    public Transform root => _parent == null ? this : _parent.root;

    public Vector3 position {
      get => _parent == null ? localPosition : _parent.position + localPosition;
      set => localPosition = _parent == null ? value : value - _parent.position;
    }

    public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();
    internal IEnumerable<Transform> Tree() => new[] { this }.Concat(_children.SelectMany(c => c.Tree()));

    public void Translate(float x, float y, float z) {
      localPosition += new Vector3(x, y, z);
    }

    public void LookAt(Vector3 target) {
      var d = target - position;
      rotation = Quaternion.Euler(-(float)(Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)) * 180 / Math.PI), (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI), 0);
    }

    /// <summary>Turns the position about the vertical axis through point, clockwise seen from above.</summary>
    public void RotateAround(Vector3 point, Vector3 axis, float angle) {
      var a = angle * Math.PI / 180;
      var d = position - point;
      position = point + new Vector3((float)(d.x * Math.Cos(a) + d.z * Math.Sin(a)), d.y, (float)(d.z * Math.Cos(a) - d.x * Math.Sin(a)));
    }
  }
}
