// Stand-in for the Unity engine: the members called here, and nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine;

public class Object
{
    public string name;
    // Nothing is destroyed, so "if (obj)" means not null.
    public static implicit operator bool(Object o) => o is not null;
    public static T[] FindObjectsOfType<T>() where T : Object => GameObject.all.SelectMany(g => g.components).OfType<T>().ToArray();
}

public class GameObject : Object
{
    internal static readonly List<GameObject> all = new();
    internal readonly List<Component> components = new();
    public readonly Transform transform;

    public GameObject(string name)
    {
        this.name = name;
        all.Add(this);
        transform = AddComponent<Transform>();
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new() { gameObject = this, name = name };
        components.Add(component);
        component.Call("Awake");
        return component;
    }

    public T GetComponentInChildren<T>() => transform.GetComponentsInChildren<T>(true).FirstOrDefault();
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.components.OfType<T>().FirstOrDefault();
    // Depth-first: this object, then each child's subtree in turn.
    public T[] GetComponentsInChildren<T>(bool includeInactive) =>
        gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>(true))).ToArray();
    // How a host runs a frame.
    public void SendMessage(string methodName) => gameObject.components.ToList().ForEach(c => c.Call(methodName));
    // As the engine does, private or not.
    internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
}

public class Transform : Component
{
    internal readonly List<Transform> children = new();
    public Transform parent { get; private set; }
    public Transform root => parent ? parent.root : this;
    public Vector3 localPosition, localScale = Vector3.one;
    public Quaternion localRotation;
    /// <summary>
    /// Local position, rotation and scale stay as they were in this stub, unlike Unity, where
    /// SetParent keeps the world placement by default and so changes the local values.
    /// </summary>
    public void SetParent(Transform p)
    {
        parent?.children.Remove(this);
        parent = p;
        p?.children.Add(this);
    }
}

public class MonoBehaviour : Component
{
    // Runs through at once: every wait it yields is already over.
    public void StartCoroutine(IEnumerator routine) { while (routine.MoveNext()) { } }
}

public class Mesh : Object { }
public class MeshFilter : Component { public Mesh sharedMesh; }

public class MeshRenderer : Component
{
    public Material[] sharedMaterials = { };
    public Material sharedMaterial => sharedMaterials.FirstOrDefault();
}

public class Material : Dictionary<string, Color>
{
    internal Material() { }
    public Material(Material source) : base(source) { }
    public bool HasProperty(string property) => ContainsKey(property);
    /// <summary>
    /// A property the material lacks throws KeyNotFoundException in this stub, unlike Unity, which
    /// returns a colour instead of throwing.
    /// </summary>
    public Color GetColor(string property) => this[property];
    public void SetColor(string property, Color color) => this[property] = color;
}

public record struct Vector3(float x, float y, float z)
{
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 operator *(Vector3 v, float f) => new(v.x * f, v.y * f, v.z * f);
}

// Keeps its angles: nothing is drawn.
public record struct Quaternion(Vector3 eulerAngles) { public static Quaternion Euler(Vector3 euler) => new(euler); }

public record struct Color(float r, float g, float b)
{
    public static Color white => new(1, 1, 1);

    public static Color Lerp(Color from, Color to, float t)
    {
        t = Mathf.Clamp01(t);
        return new(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t);
    }
}

public static class Mathf { public static float Clamp01(float value) => value < 0 ? 0 : value > 1 ? 1 : value; }
public static class Debug { public static void LogError(object message) => System.Console.Error.WriteLine(message); }
public class AssetBundleRequest { public Object asset; }

public class AssetBundle : Dictionary<string, GameObject>
{
    // Text, one asset a line: <name> <property> <r> <g> <b>, each a prefab with a mesh of
    // that name and a material of that colour; null if no line is one.
    internal static AssetBundle LoadFromMemory(byte[] data)
    {
        AssetBundle bundle = new();
        foreach (string[] f in Encoding.UTF8.GetString(data).Split('\n').Select(line => line.Split(' ')).Where(f => f.Length == 5))
        {
            GameObject prefab = bundle[f[0]] = new(f[0]);
            prefab.AddComponent<MeshFilter>().sharedMesh = new() { name = f[0] };
            prefab.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material { [f[1]] = new(Number(f[2]), Number(f[3]), Number(f[4])) } };
        }
        return bundle.Count > 0 ? bundle : null;
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    /// <summary>
    /// The asset is set at once here, while a Unity request may still be loading when it is
    /// returned.
    /// </summary>
    public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => new() { asset = TryGetValue(name, out GameObject a) ? a as T : null };
    public string[] GetAllAssetNames() => Keys.ToArray();
    /// <summary>
    /// The argument is ignored in this stub, unlike Unity, where true also destroys the objects
    /// already loaded from the bundle.
    /// </summary>
    public void Unload(bool unloadAllLoadedObjects) => Clear();
}
