/*
 * Counts this object as an active score display while it exists and, when destroyed, advances the
 * shown score one step and uncounts it.
 */
using TMPro;
using UnityEngine;
public class OnDisableRefreshScore : MonoBehaviour
{
    void Start()
    {
        ScoreManager.Instance.ChangeDisplayCount(true);
    }

    private void OnDestroy()
    {
        // The Instance getter returns null when no ScoreManager can be found.
        if (ScoreManager.Instance != null)
        {
            ScoreManager.Instance.RefreshScoreSingleUpdate();

            ScoreManager.Instance.ChangeDisplayCount(false);
        }
    }
}
