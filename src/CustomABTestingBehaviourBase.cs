/*
 * Does nothing by itself; subclasses override SetupOnStart to apply their settings.
 */
using UnityEngine;

public class CustomABTestingBehaviourBase : MonoBehaviour
{
    public virtual void SetupOnStart()
    {
    }
}
