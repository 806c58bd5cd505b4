/*
 * A BepInEx plugin that downloads an asset bundle at startup, takes a mesh and material from a
 * prefab inside it, and puts them on the "NewSkull" child of every Skull object in the scene.
 * Awake starts the DownloadLinguini coroutine, which fills the static mesh and the tinted material
 * arrays and sets LinguiniReady as its last step. Update does nothing until that flag is set.
 * After that, each frame applies the replacement and positions the child, using held values when
 * the skull's root object is named "Player" and red or blue resting values otherwise.
 */
using BepInEx;
using UnityEngine;
using UnityEngine.Networking;

[BepInPlugin("com.ralmelia.linguiniskulls", "linguiniskulls", "1.1.0")]
public class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Shared mesh from the bundle, null until the coroutine assigns it.
    /// </summary>
    private static Mesh LinguiniMesh = null;
    private static Material[] baseMaterials;
    private static Material[] redMaterials;
    private static Material[] blueMaterials;

    /// <summary>
    /// Set only after the mesh and every material array are assigned, so Update never sees
    /// half-filled state.
    /// </summary>
    private static bool LinguiniReady = false;

    public static Color RedTint = new Color(1.0f, 0.55f, 0.55f);
    public static Color BlueTint = new Color(0.55f, 0.75f, 1.0f);

    /// <summary>
    /// Clamped to 0..1 in Tint: 0 makes the target white and 1 makes it the full tint colour.
    /// </summary>
    public static float RedTintIntensity = 1.0f;
    public static float BlueTintIntensity = 1.0f;

    private static readonly Vector3 RED_POS = new Vector3(-0.19f, 0.03f, -0.2f);
    private static readonly Vector3 BLUE_POS = new Vector3(-0.07f, 0.02f, -0.22f);

    public static Vector3 Rot = new Vector3(1f, 16f, 87f);
    public static float Scale = 350.8f;

    public static Vector3 HeldPos = new Vector3(-0.23f, -0.05f, 0.03f);
    public static Vector3 HeldRot = new Vector3(14f, 58f, 120f);
    public static float HeldScale = 250.7f;

    void Awake()
    {
        // Download and load the asset bundle
        StartCoroutine(DownloadLinguini());
    }

    void Update()
    {
        if (!LinguiniReady)
            return;

        // The whole scene is scanned every frame, so the transforms below are rewritten each frame
        // and override other changes to them.
        Skull[] SkullSwords = FindObjectsOfType<Skull>();

        foreach (Skull SkullSword in SkullSwords)
        {
            // Unity's bool conversion skips destroyed objects still held in the array.
            if (SkullSword)
                ApplyLinguini(SkullSword);
        }
    }

    void ApplyLinguini(Skull skull)
    {
        // Find the NewSkull child in this skull
        Transform[] allChildren = skull.GetComponentsInChildren<Transform>(true);
        Transform newSkull = null;

        foreach (Transform child in allChildren)
        {
            // The first match wins, and inactive children are included because of the true
            // argument above.
            if (child.name == "NewSkull")
            {
                newSkull = child;
                break;
            }
        }

        if (newSkull == null)
            return;

        MeshFilter mf = newSkull.GetComponent<MeshFilter>();
        MeshRenderer mr = newSkull.GetComponent<MeshRenderer>();

        if (mf == null || mr == null)
            return;
        // The mesh and materials are swapped only while the mesh differs, so after the first pass
        // only the transform is rewritten.
        if (mf.sharedMesh != LinguiniMesh && LinguiniMesh != null)
        {
            mf.sharedMesh = LinguiniMesh;

            // Case-insensitive name test, so "SkullRed(Clone)" gets red and any name without "red"
            // gets blue.
            Material[] target = skull.name.ToLower().Contains("red") ? redMaterials : blueMaterials;

            if (target != null)
            {
                mr.sharedMaterials = target;
            }
        }

        // A skull counts as held when its top-level ancestor is named "Player".
        bool held = skull.transform.root && skull.transform.root.name == "Player";

        if (held)
        {
            newSkull.localPosition = HeldPos;
            newSkull.localRotation = Quaternion.Euler(HeldRot);
            newSkull.localScale = Vector3.one * HeldScale;
        }
        else
        {
            Vector3 pos = skull.name.ToLower().Contains("red") ? RED_POS : BLUE_POS;

            newSkull.localPosition = pos;
            newSkull.localRotation = Quaternion.Euler(Rot);
            newSkull.localScale = Vector3.one * Scale;
        }
    }

    // Tint a copy of a base material.
    static Material Tint(Material src, Color tint, float intensity)
    {
        Material d = new Material(src);
        // For example, intensity 0.5 with RedTint (1, 0.55, 0.55) gives a target of (1, 0.775,
        // 0.775).
        Color target = Color.Lerp(Color.white, tint, Mathf.Clamp01(intensity));

        // A shader with neither colour property returns an untinted copy.
        if (d.HasProperty("_BaseColor"))
        {
            // Moves the colour 95% of the way from its current value toward the target.
            d.SetColor("_BaseColor", Color.Lerp(d.GetColor("_BaseColor"), target, 0.95f));
        }
        else if (d.HasProperty("_Color"))
        {
            d.SetColor("_Color", Color.Lerp(d.GetColor("_Color"), target, 0.95f));
        }

        return d;
    }
    System.Collections.IEnumerator DownloadLinguini()
    {
        const string bundleUrl = "https://assets.example/main/linguini.unity3d";
        const string prefabName = "Linguini";

        // 1 — Download raw prefab bundle
        using UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(bundleUrl);
        yield return request.SendWebRequest();

        // On failure LinguiniReady stays false, so skulls are never changed.
        if (request.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("[linguiniskulls] failed to download bundle: " + request.error + ", github is either down or your offline sorry cant do anything about that");
            yield break;
        }

        // 2 — Extract the AssetBundle
        AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
        if (bundle == null)
        {
            Debug.LogError("[linguiniskulls] bundle was invalid (idk man my bad ill fix it soon)");
            yield break;
        }

        // 3 — Load the prefab inside the bundle
        AssetBundleRequest req = bundle.LoadAssetAsync<GameObject>(prefabName);
        yield return req;
        GameObject prefabInstance = req.asset as GameObject;

        if (prefabInstance == null)
        {
            Debug.LogError($"[linguiniskulls] prefab '{prefabName}' not found contents: {string.Join(", ", bundle.GetAllAssetNames())}");
            // Unload(true) also frees the loaded assets, since none of them are kept.
            bundle.Unload(true);
            yield break;
        }

        // 4 — Pull the mesh + materials off the prefab
        MeshFilter meshSrc = prefabInstance.GetComponentInChildren<MeshFilter>();
        MeshRenderer rendSrc = prefabInstance.GetComponentInChildren<MeshRenderer>();
        // Takes the first MeshFilter and MeshRenderer found in the prefab's hierarchy.
        LinguiniMesh = meshSrc.sharedMesh;

        var baked = rendSrc.sharedMaterial;
        // baseMaterials keeps the untinted material, while the red and blue arrays hold new copies
        // made by Tint.
        baseMaterials = new[] { baked };
        redMaterials = new[] { Tint(baked, RedTint, RedTintIntensity) };
        blueMaterials = new[] { Tint(baked, BlueTint, BlueTintIntensity) };

        // 5 — Unload bundle (Linguini asset still referenced by our Unity objects)
        bundle.Unload(false);

        // This must come after all assignments above, because Update reads them as soon as it is
        // true.
        LinguiniReady = true;
    }
}
