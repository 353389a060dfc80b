/*
 * Colours one stage marker: its background switches between selected and deselected colours and
 * its fill between active and inactive colours set in the Inspector.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class LevelAreaNode : MonoBehaviour
{
    public Image BGImage;
    public Image FillImage;

    public Color BGSelectedColor = Color.white;
    public Color BGDeselectedColor = Color.gray;

    public Color FillActiveColor = Color.green;
    public Color FillInactiveColor = Color.gray;

    public void SetBGSelected(bool value)
    {
        BGImage.color = value ? BGSelectedColor : BGDeselectedColor;
    }

    public void SetFillActive(bool value)
    {
        FillImage.color = value ? FillActiveColor : FillInactiveColor;
    }
}
