// Stand-in for the game's skull, and the game's way of spawning one.
using UnityEngine;

public class Skull : MonoBehaviour
{
    public static Skull Spawn(string name)
    {
        Skull skull = new GameObject(name).AddComponent<Skull>();
        GameObject model = new("NewSkull");
        model.transform.SetParent(skull.transform);
        model.AddComponent<MeshFilter>().sharedMesh = new() { name = "Skull" };
        model.AddComponent<MeshRenderer>();
        return skull;
    }
}
