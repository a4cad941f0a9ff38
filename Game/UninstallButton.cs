/*
 * Debug-build button that calls StoreManager's Uninstall on click; outside debug builds it
 * destroys its own GameObject at Start.
 */
using UnityEngine;
using GameCore;

/// <summary>
/// Dev button used to uninstall through the store manager
/// </summary>
public class UninstallButton : MonoBehaviour
{
    void Start()
    {
        //only for dev versions
        if(!Debug.isDebugBuild)
            DestroyImmediate(gameObject);
    }

    void OnClick()
    {
        Singleton<StoreManager>.Instance.Uninstall();
    }
}
