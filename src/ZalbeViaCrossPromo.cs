/*
 * Shows DalmevanSauce cross-promotion only while GameLogic is in GameStateMenu or GameStateGameOver,
 * and hides it in every other state. Start subscribes to state changes and then replays the
 * current state with a null old state. That way the right visibility applies even if a state was
 * entered before this component started. The success and failure callbacks only log.
 */
using UnityEngine;
using Dalmevan.Sauce;
using Dalmevan.Sauce.Internal.CrossPromo.Models;

public class ZalbeViaCrossPromo : MonoBehaviour
{
    static private ZalbeViaCrossPromo _instance = null;

    #region Hooks

    public bool OverrideIsPremium = false;
    public bool OverrideIsPremiumValue = false;

    #endregion

    public static ZalbeViaCrossPromo Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ZalbeViaCrossPromo>();
            }

            return _instance;
        }
    }

    #region Cross Promo

    [ContextMenu("Show Cross Promo")]
    public void ShowCrossPromo()
    {
        Debug.LogWarning("EXO - Show Cross Promo");
        DalmevanSauce.ShowCrossPromo(OnShowCrossPromoSuccess, OnShowCrossPromoFailure);
    }

    void OnShowCrossPromoSuccess(AssetModel asset)
    {
        Debug.LogWarning("EXO - Show Cross Promo - Success");
    }

    void OnShowCrossPromoFailure()
    {
        Debug.LogWarning("EXO - Show Cross Promo - Failure");
    }

    [ContextMenu("Hide Cross Promo")]
    public void HideCrossPromo()
    {
        Debug.LogWarning("EXO - Hide Cross Promo");
        DalmevanSauce.HideCrossPromo();
    }

    #endregion Cross Promo

    private void Start()
    {
        GameLogic.Instance.OnStateChanged.AddListener(OnStateChanged);
        OnStateChanged(null, GameLogic.Instance.CurrentState);
    }

    void OnStateChanged(State oldState, State newState)
    {
        // Any other state calls HideCrossPromo, even when moving between two states that never
        // showed the promo.
        if ((newState is GameStateMenu) || (newState is GameStateGameOver))
        {
            ShowCrossPromo();
        }
        else
        {
            HideCrossPromo();
        }
    }
}
