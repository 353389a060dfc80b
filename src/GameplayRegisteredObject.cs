/*
 * Registers itself with the GameplayManager singleton when enabled and unregisters when disabled.
 */
using UnityEngine;

/// <summary>
/// Object that Enables/Disables on GameplayManager.
/// </summary>
public class GameplayRegisteredObject : MonoBehaviour {

    public bool IsRegistered;

    private void OnEnable()
    {
        IsRegistered = true;
        GameplayManager.Instance.Register(this);
    }

    private void OnDisable()
    {
        // IsRegistered prevents a second Unregister, and the null check below skips it when no
        // manager is returned.
        if (IsRegistered)
        {
            IsRegistered = false;

            GameplayManager manager = GameplayManager.Instance;
            if (manager != null)
            {
                manager.Unregister(this);
            }
        }
    }
}
