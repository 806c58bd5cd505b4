/*
 * Tests the skull-model plug-in by writing a bundle under a local web folder, pointing
 * UNITY_WEB_HOST at it, then adding Plugin to a manager object. Each test calls Start first, then
 * spawns skulls and calls Frame before checking the first MeshFilter under each skull or the
 * captured error output.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// One class, so tests run one at a time: Plugin's model is static.
public class PluginTests
{
    readonly StringWriter log = new();
    Plugin plugin;

    // Starts the plug-in as the loader does; null leaves nothing at the URL.
    void Start(string bundle)
    {
        string web = AppContext.BaseDirectory + "web";
        File.WriteAllText(Directory.CreateDirectory(web + "/main") + "/linguini.unity3d", bundle);
        Environment.SetEnvironmentVariable("UNITY_WEB_HOST", bundle == null ? "file:///nowhere" : "file://" + web);
        // Redirected before Plugin is added, so errors raised while it starts are captured too.
        Console.SetError(log);
        plugin = new GameObject("BepInEx_Manager").AddComponent<Plugin>();
    }

    /// <summary>
    /// No player loop runs here, so each Frame is a single Update.
    /// </summary>
    void Frame() => plugin.SendMessage("Update");

    /// <summary>
    /// For red, which is given a second NewSkull, this returns the original one.
    /// </summary>
    static MeshFilter Model(Skull skull) => skull.GetComponentsInChildren<MeshFilter>(true)[0];

    static Color Colour(Skull skull, string property) => Model(skull).GetComponent<MeshRenderer>().sharedMaterial.GetColor(property);

    static void AssertPose(Skull skull, Vector3 position, Vector3 rotation, float scale)
    {
        Transform model = Model(skull).transform;
        Assert.Equal((position, Quaternion.Euler(rotation), Vector3.one * scale), (model.localPosition, model.localRotation, model.localScale));
    }

    // Blue is white at intensity 0; without _BaseColor, _Color is tinted.
    [Theory]
    [InlineData("_BaseColor", 1f, 0.55f, 0.75f)]
    [InlineData("_Color", 0f, 1f, 1f)]
    public void SkullsGetTheMeshAndTheTintOfTheirName(string property, float blueIntensity, float blueR, float blueG)
    {
        // The intensity is reset right after Start, yet the blue expectations follow it, so the
        // test expects it to be read at start.
        Plugin.BlueTintIntensity = blueIntensity;
        Start($"Linguini {property} 0 0 0");
        Plugin.BlueTintIntensity = 1;
        Skull red = Skull.Spawn("REDSKULL"), other = Skull.Spawn("Barrel");
        // Lent to red, a second NewSkull; the lender is left with none.
        MeshFilter second = Model(Skull.Spawn("Lender"));
        second.transform.SetParent(red.transform);
        MeshFilter unrendered = new GameObject("NewSkull").AddComponent<MeshFilter>();
        unrendered.transform.SetParent(new GameObject("Unrendered").AddComponent<Skull>().transform);
        Frame();

        Assert.Equal("Linguini", Model(red).sharedMesh.name);
        // 95% of the way from the bundle's black to the tint.
        Assert.Equal(new(0.95f, 0.55f * 0.95f, 0.55f * 0.95f), Colour(red, property));
        // With intensity 1, blue is (0.55, 0.75, 1) scaled by 0.95; with _Color at 0 it is white,
        // so each channel is 0.95.
        Assert.Equal(new(blueR * 0.95f, blueG * 0.95f, 0.95f), Colour(other, property));
        Assert.Equal("Skull", second.sharedMesh.name);
        // A NewSkull with no MeshRenderer gets no mesh.
        Assert.Null(unrendered.sharedMesh);
    }

    [Fact]
    public void ModelIsPlacedLyingHeldAndDropped()
    {
        Start("Linguini _BaseColor 1 1 1");
        Skull red = Skull.Spawn("RedSkull"), blue = Skull.Spawn("BlueSkull");
        GameObject hand = new("Hand");
        hand.transform.SetParent(new GameObject("Player").transform);

        Frame();
        // Red and blue skulls lie at different offsets, with the same rotation and scale.
        AssertPose(red, new(-0.19f, 0.03f, -0.2f), Plugin.Rot, Plugin.Scale);
        AssertPose(blue, new(-0.07f, 0.02f, -0.22f), Plugin.Rot, Plugin.Scale);
        // Held is judged by the root, not the parent.
        red.transform.SetParent(hand.transform);
        Frame();
        AssertPose(red, Plugin.HeldPos, Plugin.HeldRot, Plugin.HeldScale);
        red.transform.SetParent(null);
        Frame();
        AssertPose(red, new(-0.19f, 0.03f, -0.2f), Plugin.Rot, Plugin.Scale);
    }

    [Theory]
    [InlineData(null, "failed to download bundle")]
    [InlineData("no bundle", "bundle was invalid")]
    [InlineData("Penne _Color 1 1 1", "prefab 'Linguini' not found contents: Penne")]
    public void LogsWhyTheModelDidNotLoad(string bundle, string why)
    {
        Start(bundle);
        // Every checked message carries the "[linguiniskulls] " prefix.
        Assert.Contains("[linguiniskulls] " + why, log.ToString());
    }
}
