// Stand-in for the BepInEx plug-in loader's attribute and base class.
namespace BepInEx;

public class BepInPlugin : System.Attribute
{
    public BepInPlugin(string GUID, string Name, string Version) { }
}

public class BaseUnityPlugin : UnityEngine.MonoBehaviour { }
