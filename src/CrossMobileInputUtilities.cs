using UnityEngine;

/// <summary>
///     Implements functions often used for handling input on different platforms (currently Desktop and Mobile).
/// </summary>
public static class CrossMobileInputUtilities {

    /// <summary>
    ///     Returns the position of first touch on mobile, and Input.mousePosition on Desktop.
    /// </summary>
    public static Vector3 GetFirstMouseTouchPosition
    {
        get
        {
            if (Input.touchCount > 0)
            {
                return Input.GetTouch(0).position;
            }
            return Input.mousePosition;
        }
    }
}
