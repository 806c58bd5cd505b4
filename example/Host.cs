/*
 * Runs three frames and, after each, prints for both skulls the mesh name, base colour and local
 * transform of the first MeshFilter found under them, while the red skull lies, sits under a
 * Player object, and is unparented again.
 */
#:project ../src/linguiniskulls.csproj
// The host's part: loads the plug-in, spawns skulls, runs frames.
using System;
using UnityEngine;

Plugin plugin = new GameObject("BepInEx_Manager").AddComponent<Plugin>();
Skull red = Skull.Spawn("RedSkull(Clone)"), blue = Skull.Spawn("BlueSkull(Clone)");

void Frame(string title)
{
    plugin.SendMessage("Update");
    foreach (Skull skull in new[] { red, blue })
    {
        MeshFilter model = skull.GetComponentsInChildren<MeshFilter>(true)[0];
        Transform t = model.transform;
        // With no material the colour prints as empty, but a material lacking _BaseColor makes
        // GetColor throw.
        Console.WriteLine($"{title}, {skull.name}: {model.sharedMesh.name} {model.GetComponent<MeshRenderer>().sharedMaterial?.GetColor("_BaseColor")} {t.localPosition} {t.localRotation} {t.localScale}");
    }
}

Frame("Lying");
red.transform.SetParent(new GameObject("Player").transform);
Frame("Red held");
red.transform.SetParent(null);
Frame("Red dropped");
