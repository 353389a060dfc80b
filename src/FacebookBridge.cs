/*
 * Unity component that on Start only logs an error against its game object; its other handlers are
 * empty or log the shown-state flag.
 */
using UnityEngine.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class FacebookBridge : MonoBehaviour
{
    public bool IsSelfInitializing = false;

    private void Start()
    {
        Debug.LogError("EXO_FB not added to debug symbols", gameObject);
    }

    private void OnInitComplete()
    {
    }

    private void OnHideUnity(bool isGameShown)
    {
        Debug.Log("OnHideUnity isGameShown: " + isGameShown);
    }

    void OnApplicationPause(bool pauseStatus)
    {
    }
}
