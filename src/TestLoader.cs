/*
 * At Start it logs the streaming-assets, data and working directories, then logs the asset bundle
 * folder built from the working directory, the output folder name and the platform name. Update
 * does nothing.
 */
using UnityEngine;
using System;
using System.IO;

public class TestLoader : MonoBehaviour
{
    void Start()
    {
        Debug.Log(Application.streamingAssetsPath);
        Debug.Log(Application.dataPath);
        Debug.Log(Environment.CurrentDirectory);

        var platformName = EnvironmentOfAssetBundle.GetPlatformName();
        // This gives, for example, <working directory>/AssetBundles/Android. On a platform without
        // a mapped name, platformName is null.
        var serverPath = Path.Combine(Path.Combine(Environment.CurrentDirectory, EnvironmentOfAssetBundle.GetAssetBundleOutputPath()), platformName);

        Debug.Log(serverPath);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
