/*
 * Supplies the asset bundle output folder name and maps the running platform to a per-platform
 * folder name.
 */
using UnityEngine;

public class EnvironmentOfAssetBundle
{
    /// <summary>
    /// The field is public, static and writable, so any caller can change what
    /// GetAssetBundleOutputPath returns.
    /// </summary>
    public static string m_AssetBundlesOutputPath = "AssetBundles";

    public static string GetAssetBundleOutputPath()
    {
        return m_AssetBundlesOutputPath;
    }

    public static string GetPlatformName()
    {
        return GetPlatformForAssetBundles(Application.platform);
    }

    private static string GetPlatformForAssetBundles(RuntimePlatform platform)
    {
        switch (platform)
        {
            case RuntimePlatform.Android:
                {
                    return "Android";
                }
            case RuntimePlatform.IPhonePlayer:
                {
                    return "iOS";
                }
            case RuntimePlatform.WebGLPlayer:
                {
                    return "WebGL";
                }
            case RuntimePlatform.WindowsPlayer:
                {
                    return "Windows";
                }
            case RuntimePlatform.OSXPlayer:
                {
                    return "OSX";
                }
            // Every platform not listed, including the Unity editor, yields null. Callers that
            // pass the result into Path.Combine need one of the five listed platforms.
            default:
                {
                    return null;
                }
        }
    }
}
