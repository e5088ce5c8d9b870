/*
 * Reads a per-platform manifest text asset and loads each listed bundle whose name contains the
 * current quality suffix from streaming assets, calling SetupComplete once the pending count
 * reaches zero. Loaded bundles sit in a static dictionary keyed by file name with suffix.
 * LoadAsset reads from it and caches missing bundles synchronously, and LoadAllItems loads every
 * asset of every cached bundle. Setup must run first because it creates the dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Brararia;
using UnityEngine;
using Object = UnityEngine.Object;

public class AssetBundleLoader : AbstractStartupObject {
	
	private const string PATH_TO_ASSETBUNDLES = "AssetBundles/";

	private static string _variant = ".sd";
	private static Dictionary<string, AssetBundle> _loadedBundles;
	/// <summary>
	/// Count of bundle loads started but not finished; LoadAllBundles waits for it to reach zero.
	/// </summary>
	private int _bundles;
	private static Action<List<Object[]>> _callback;

	public override void Setup(BaseAppController controller) {
		base.Setup(controller);

        _loadedBundles = new Dictionary<string, AssetBundle>();
        
        // && binds before ||, so hd needs dpi above 250 with over 250 MB of graphics memory, or
        // over 512 MB at any dpi: 300 dpi with 256 MB gives hd, 200 dpi with 400 MB gives sd.
        if (Screen.dpi > 250 && SystemInfo.graphicsMemorySize > 250 || SystemInfo.graphicsMemorySize > 512) {
            SetGlobalVariant(Variant.hd);
        } else {
            SetGlobalVariant(Variant.sd);
        }

        LoadInAllAssetBundles();
    }

    private void LoadInAllAssetBundles() {
        string platform = GetPlatformForAssetBundles(Application.platform);

        TextAsset manifest = Resources.Load<TextAsset>(platform);

        // Each line with a Name: label becomes the bare file name with every space removed, so "
        // Name: props/trees.sd" becomes "props/trees.sd".
        string[] lines = manifest.text.Split('\n');

        for (int i = 0; i < lines.Length; i++) {
            string currentLine = lines[i];

            if (currentLine.Contains("Name:")) {

                currentLine = currentLine.Replace("Name:", string.Empty);

                if (currentLine.Contains(" ")) {
                    currentLine = currentLine.Replace(" ", string.Empty);
                }

                // With ".sd" set, "props/trees.hd" is neither counted nor loaded.
                if (currentLine.Contains(_variant)) {
                    _bundles++;

                    this.StartCoroutine(LoadInAssetBundle(currentLine));
                }
            }
        }
    }

    private IEnumerator LoadInAssetBundle(string bundlePath) {
        // For example, streamingAssetsPath/AssetBundles/Android/props/trees.sd.
        string path = System.IO.Path.Combine(Application.streamingAssetsPath + "/" + PATH_TO_ASSETBUNDLES + GetPlatformForAssetBundles(Application.platform) + "/", bundlePath);

        AssetBundle asset = null;

        if (Application.platform == RuntimePlatform.Android) {
            WWW www = new WWW(path);
            yield return www;
            asset = www.assetBundle;
            www.Dispose();
        } else {
            // Loading from a file ends at once, so the wait lets Setup start and count every
            // bundle before the first one counts down.
            yield return null;
            asset = AssetBundle.LoadFromFile(path);
        }
        // The key is the manifest name, which is the same key LoadAsset builds. A failed load is
        // stored as null and still counts down, and a key that is already present makes Add throw.
        _loadedBundles.Add(bundlePath, asset);

        _bundles--;

        if (_bundles <= 0) {
            SetupComplete();
        }
    }

    public void SetGlobalVariant(Variant variant) {
        // Variant.hd gives ".hd"; bundles already loaded are not reloaded.
        _variant = "." + variant.ToString();
    }

    /// <summary>
    /// Splits at the last "/": "props/trees/Oak" looks up bundle "props/trees.sd" and asset "Oak",
    /// and a path without "/" makes Remove throw. An uncached bundle is read from disk and cached,
    /// and a missing asset logs an error and returns null.
    /// </summary>
    public static T LoadAsset<T>(string path) where T : Object {
        string bundlePath = path.Remove(path.LastIndexOf("/"), path.Length - path.LastIndexOf("/"));
        string assetPath = path.Remove(0, path.LastIndexOf("/") + 1);

        T asset = null;

        string platform = GetPlatformForAssetBundles(Application.platform);
        string name = bundlePath + _variant;

        AssetBundle bundle = null;

        if (_loadedBundles.ContainsKey(name) || _loadedBundles.ContainsKey(name) && _loadedBundles[name] == null) {
            bundle = _loadedBundles[name];
        }
        else {
            string assetPath2 = PATH_TO_ASSETBUNDLES + platform + "/" + name;
            string filePath = Application.streamingAssetsPath + "/";
            string fullPath = filePath + assetPath2;
            bundle = AssetBundle.LoadFromFile(fullPath);

            _loadedBundles.Add(name, bundle);
        }

        if (bundle.Contains(assetPath)) {
            asset = bundle.LoadAsset<T>(assetPath);
        } else {
            Debug.LogError("No asset found called " + assetPath + " in AssetBundles/" + bundlePath + _variant);
        }

        return asset;
    }

    public void LoadAllItems(Action<List<Object[]>> callback) {
        _callback = callback;
        this.StartCoroutine(LoadAllBundles());
    }

    private IEnumerator LoadAllBundles() {
        List<Object[]> objs = new List<Object[]>();

        // Waits for the bundles Setup is still loading, so all of them are preloaded.
        while (_bundles > 0) {
            yield return null;
        }

        // Assets load one at a time with a frame end between each, giving one array per bundle in
        // dictionary order. A bundle added through LoadAsset during this loop makes the
        // enumeration throw.
        foreach (KeyValuePair<string, AssetBundle> kvp in _loadedBundles) {
            string[] assetNames = kvp.Value.GetAllAssetNames();
            Object[] o = new Object[assetNames.Length];
            
            int i = 0;
            
            foreach (string name in assetNames) {
                AssetBundleRequest request = kvp.Value.LoadAssetAsync(name);
                yield return request;
                o[i] = request.asset;
                i++;
                yield return new WaitForEndOfFrame();
            }
            objs.Add(o);
            yield return new WaitForEndOfFrame();
        }

        _callback(objs);
    }

    /// <summary>
    /// Also names the Resources manifest; other platforms, editors included, get null.
    /// </summary>
    private static string GetPlatformForAssetBundles(RuntimePlatform platform) {
        switch (platform) {
            case RuntimePlatform.Android:
                return "Android";
            case RuntimePlatform.IPhonePlayer:
                return "iOS";
            case RuntimePlatform.tvOS:
                return "tvOS";
            case RuntimePlatform.WebGLPlayer:
                return "WebGL";
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.WindowsWebPlayer:
                return "Web";
            case RuntimePlatform.WindowsPlayer:
                return "Windows";
            case RuntimePlatform.OSXPlayer:
                return "Mac";
            default:
                return null;
        }
    }
}
