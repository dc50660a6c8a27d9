// A plain stand-in for the Unity engine, which these machines lack: only the members that src/
// and the example call, and a frame step for the host. Nothing is drawn; the HUD label and the
// sounds are written to the console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// The running scene and the host's frame step.
/// </summary>
public static class Scene
{
  public static List<GameObject> Objects = new List<GameObject>();

  static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

  public static void Step(float seconds, params KeyCode[] keys)
  {
    Time.deltaTime = seconds;
    Time.time += seconds;
    Input.keys = keys;
    var behaviours = Objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray();
    foreach (var b in behaviours.Where(b => !b.started)) {
      b.started = true;
      Call(b, "Start");
    }
    foreach (var b in behaviours) {
      Call(b, "Update");
    }
    foreach (var b in behaviours.Where(b => b.calls.Count > 0)) {
      foreach (var call in b.calls.ToArray()) {
        // A call cancelled by one that ran before it in this frame is skipped.
        if (call.due > Time.time || !b.calls.Contains(call)) {
          continue;
        }
        if (call.rate > 0) {
          call.due += call.rate;
        } else {
          b.calls.Remove(call);
        }
        Call(b, call.method);
      }
    }
    foreach (var body in Objects.SelectMany(o => o.components).OfType<Rigidbody>()) {
      body.transform.position += body.velocity * seconds;
    }
    foreach (var b in behaviours) {
      Call(b, "OnGUI");
    }
  }

  /// <summary>
  /// Calls a script's method by name, private ones too, as Unity does.
  /// </summary>
  static void Call(MonoBehaviour b, string name)
  {
    var key = (b.GetType(), name);
    if (!methods.TryGetValue(key, out var method)) {
      method = methods[key] = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }
    if (!b.gameObject.destroyed) {
      method?.Invoke(b, null);
    }
  }
}

public class Object
{
  public string name;

  /// <summary>
  /// Puts a copy of the prefab, with fresh components of the same types, into the scene.
  /// </summary>
  public static GameObject Instantiate(GameObject original)
  {
    var copy = new GameObject { name = original.name };
    foreach (var c in original.components) {
      copy.Add((Component)Activator.CreateInstance(c.GetType()));
    }
    Scene.Objects.Add(copy);
    return copy;
  }

  internal bool destroyed;

  public static void Destroy(Object obj)
  {
    Scene.Objects.Remove(obj as GameObject);
    obj.destroyed = true;
  }

  // As in Unity, a destroyed object compares equal to null.
  static object Alive(Object o) => o is null || o.destroyed ? null : o;
  public static bool operator ==(Object a, Object b) => Alive(a) == Alive(b);
  public static bool operator !=(Object a, Object b) => Alive(a) != Alive(b);
  public override bool Equals(object o) => base.Equals(o);
  public override int GetHashCode() => base.GetHashCode();
}

public enum PrimitiveType { Cube }

public class GameObject : Object
{
  public Transform transform = new Transform();
  internal List<Component> components = new List<Component>();

  internal Component Add(Component c)
  {
    c.gameObject = this;
    components.Add(c);
    return c;
  }

  public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

  public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

  public T[] GetComponents<T>() => components.OfType<T>().ToArray();

  public static GameObject CreatePrimitive(PrimitiveType type)
  {
    var go = new GameObject();
    go.AddComponent<MeshRenderer>();
    Scene.Objects.Add(go);
    return go;
  }
}

public class Component : Object
{
  public GameObject gameObject;

  public Transform transform => gameObject.transform;

  public T GetComponent<T>() => gameObject.GetComponent<T>();

  public T[] GetComponents<T>() => gameObject.GetComponents<T>();

  // Objects have no children here, so only the object's own components are searched.
  public T GetComponentInChildren<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component
{
  internal class PendingCall
  {
    public string method;
    public float due;
    public float rate;
  }

  internal List<PendingCall> calls = new List<PendingCall>();
  internal bool started;

  public void Invoke(string method, float time) => InvokeRepeating(method, time, 0);

  /// <summary>
  /// A rate of 0 runs the method once.
  /// </summary>
  public void InvokeRepeating(string method, float time, float repeatRate)
  {
    calls.Add(new PendingCall { method = method, due = Time.time + time, rate = repeatRate });
  }

  public void CancelInvoke() => calls.Clear();
}

public class Transform
{
  public Vector3 position;
  public Vector3 localScale = new Vector3(1, 1, 1);
  public Quaternion localRotation = new Quaternion(0, 0, 0, 1);

  public void Rotate(Vector3 eulers) => localRotation *= Quaternion.Euler(eulers);
}

public class Rigidbody : Component
{
  public Vector3 velocity;

  /// <summary>
  /// A force on a body of mass 1 for one physics step of 0.02 s.
  /// </summary>
  public void AddForce(Vector3 force) => velocity += force * 0.02f;

  /// <summary>
  /// Pushes away from the centre, falling linearly to nothing at the radius.
  /// </summary>
  public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
  {
    var away = transform.position + explosionPosition * -1;
    var distance = (float)Math.Sqrt(away.x * away.x + away.y * away.y + away.z * away.z);
    if (distance < explosionRadius) {
      AddForce(away * (explosionForce * (1 - distance / explosionRadius) / distance));
    }
  }
}

public class MeshRenderer : Component
{
  public Material material;
}

public class Material : Object
{
  public Color color;

  public Material(Shader shader)
  {
  }
}

public class Shader
{
}

public class Font
{
}

public class AudioClip : Object
{
  public float length;
}

public class AudioSource : Component
{
  public AudioClip clip;

  public void Play() => Console.WriteLine(clip.name);
}

public class Camera : Component
{
  public Color backgroundColor;
}

public struct Vector3
{
  public float x, y, z;

  public Vector3(float x, float y, float z)
  {
    this.x = x;
    this.y = y;
    this.z = z;
  }

  public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);

  public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
}

public struct Quaternion
{
  public float x, y, z, w;

  public Quaternion(float x, float y, float z, float w)
  {
    this.x = x;
    this.y = y;
    this.z = z;
    this.w = w;
  }

  /// <summary>
  /// Degrees; turns round z first, then x, then y, as Unity does.
  /// </summary>
  public static Quaternion Euler(float x, float y, float z) => Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);

  public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

  static Quaternion Axis(float x, float y, float z, float degrees)
  {
    var half = degrees * Math.PI / 360;
    var s = (float)Math.Sin(half);
    return new Quaternion(x * s, y * s, z * s, (float)Math.Cos(half));
  }

  public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
    a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
    a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
    a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
    a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

  public static Vector3 operator *(Quaternion q, Vector3 v)
  {
    // v + w t + u × t, where u is the axis part and t = 2 u × v.
    var tx = 2 * (q.y * v.z - q.z * v.y);
    var ty = 2 * (q.z * v.x - q.x * v.z);
    var tz = 2 * (q.x * v.y - q.y * v.x);
    return new Vector3(
      v.x + q.w * tx + q.y * tz - q.z * ty,
      v.y + q.w * ty + q.z * tx - q.x * tz,
      v.z + q.w * tz + q.x * ty - q.y * tx);
  }
}

public struct Color
{
  public float r, g, b;

  public Color(float r, float g, float b)
  {
    this.r = r;
    this.g = g;
    this.b = b;
  }

  public static Color black => new Color(0, 0, 0);
  public static Color white => new Color(1, 1, 1);
  public static Color yellow => new Color(1, 1, 0);
}

public struct Rect
{
  public Rect(float x, float y, float width, float height)
  {
  }
}

public static class Mathf
{
  public static int FloorToInt(float f) => (int)Math.Floor(f);

  public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);

  public static float Abs(float f) => Math.Abs(f);

  /// <summary>
  /// Takes the short way round: the difference is brought into -180 to 180 degrees.
  /// </summary>
  public static float LerpAngle(float a, float b, float t) => a + (((b - a) % 360 + 540) % 360 - 180) * Math.Clamp(t, 0, 1);
}

public static class Random
{
  static System.Random random = new System.Random();

  /// <summary>
  /// Both ends can be returned.
  /// </summary>
  public static float Range(float min, float max) => min + (max - min) * (random.Next(0x1000001) / (float)0x1000000);

  /// <summary>
  /// The top end is never returned.
  /// </summary>
  public static int Range(int min, int max) => random.Next(min, max);
}

public static class Time
{
  public static float time { get; internal set; }
  public static float deltaTime { get; internal set; }
}

/// <summary>
/// Any key but Escape is given by the code of its character.
/// </summary>
public enum KeyCode { Escape = 27 }

public static class Input
{
  internal static KeyCode[] keys = new KeyCode[0];

  public static bool anyKeyDown => keys.Length > 0;

  public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
}

public static class Application
{
  public static bool HasQuit;

  public static void Quit() => HasQuit = true;
}

public static class Screen
{
  public const int width = 1920;
  public const int height = 1080;
}

public class GUIStyle
{
  public Font font;
  public int fontSize;
  public GUIStyleState normal = new GUIStyleState();
}

public class GUIStyleState
{
  public Color textColor;
}

public static class GUI
{
  public static string LastLabel;
  public static Color LastColor;

  public static void Label(Rect position, string text, GUIStyle style)
  {
    if (text != LastLabel) {
      Console.WriteLine(text);
    }
    LastLabel = text;
    LastColor = style.normal.textColor;
  }
}
