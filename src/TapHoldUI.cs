/*
 * Shows a tool indicator that follows the first touch or the mouse while the primary button is
 * held. Update shows it on press, hides it on release, places it through GameplayManager's
 * screen-space conversion and mirrors it by screen half. It stays hidden over ignore areas that
 * GameplayManager defines. The danger and OK methods only swap its image color.
 */
using UnityEngine;

/// <summary>
///     Handles displaying UI.
/// </summary>
public class TapHoldUI : MonoBehaviour {

    public RectTransform UIRectTransform;
    public UnityEngine.UI.Image ToolImage;
    public Color ToolDangerColor = Color.red;
    public Color ToolOKColor = Color.white;

    protected Camera _camera;
    protected bool _isRectActive;
    protected GameObject _uiRectGo;
    private bool _ignoreFrame;

    public bool IsRectActive
    {
        get
        {
            return _isRectActive;
        }
    }

    public void SetColorToDanger()
    {
        ToolImage.color = ToolDangerColor;
    }

    public void SetColorToOK()
    {
        ToolImage.color = ToolOKColor;
    }

    void Start () {
        _camera = GameplayManager.Instance.Camera;
        _uiRectGo = UIRectTransform.gameObject;
    }

    private void OnEnable()
    {
        UIRectTransform.gameObject.SetActive(false);
        _isRectActive = false;
    }

    private void OnDisable()
    {
        UIRectTransform.gameObject.SetActive(false);
        _isRectActive = false;
    }

    public void Deactivate()
    {
        UIRectTransform.gameObject.SetActive(false);
        _isRectActive = false;

        _ignoreFrame = true; //panel needs to be deactivaten for a frame
    }
	
	void Update () {
        if (_ignoreFrame)
        {
            _ignoreFrame = false;
            return;
        }

        if (_isRectActive)
        {
            if (Input.GetMouseButtonUp(0))
            {
                _isRectActive = false;
                _uiRectGo.SetActive(false);
            }
        }
        else
        { 
            if (Input.GetMouseButtonDown(0))
            {
                _isRectActive = true;
                // The activeSelf check avoids redundant SetActive calls on a press.
                if (!_uiRectGo.activeSelf)
                    _uiRectGo.SetActive(true);
            }
        }

        if (_isRectActive)
        {
            UIRectTransform.position = GameplayManager.Instance.GetFingerVectorScreenSpace(CrossMobileInputUtilities.GetFirstMouseTouchPosition);

            Vector3 localScale = UIRectTransform.localScale;
            // A touch left of center (x = 300 on a 1080-wide screen) keeps scale 1; the right half
            // mirrors it to -1. The scale is written only when it changes.
            float xScale = CrossMobileInputUtilities.GetFirstMouseTouchPosition.x < Screen.width * 0.5f ? 1 : -1;
            if (xScale != localScale.x)
            {
                localScale.x = xScale;
                UIRectTransform.localScale = localScale;
            }

            //ignore area check
            if (GameplayManager.Instance.UseEntireScreehAsIgnoreArea)
            {
                // Only the visual is hidden; _isRectActive stays true, so the release is still
                // detected.
                _uiRectGo.SetActive(false);
                return;
            }
            else if (GameplayManager.Instance.IsUsingIgnoreArea)
            {
                var ignoreAreaXRange = GameplayManager.Instance.IgnoreAreaXRange;
                var mousePosition = CrossMobileInputUtilities.GetFirstMouseTouchPosition;
                // Normalizes x to 0..1 (270 on 1080 gives 0.25) to test against the inclusive
                // IgnoreAreaXRange.
                mousePosition.x = mousePosition.x / Screen.width;
                if (ignoreAreaXRange.x <= mousePosition.x && mousePosition.x <= ignoreAreaXRange.y)
                {
                    _uiRectGo.SetActive(false);
                    return;
                }
                else
                {
                    // Re-shows the indicator once the finger leaves the ignore range.
                    _uiRectGo.SetActive(true);
                }
            }
        }
    }
}
