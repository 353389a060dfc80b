/*
 * Test helper that cycles a TextMeshPro label through FontAssetList with the left and right arrow
 * keys, wrapping at both ends; the list must not be empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TestChangeTMProUIFont : MonoBehaviour
{
    public int CurrentFontIndex;
    public TextMeshProUGUI Text;
    public List<TMP_FontAsset> FontAssetList = new List<TMP_FontAsset>();

    public void NextFont()
    {
        CurrentFontIndex = (CurrentFontIndex + 1) % FontAssetList.Count;
        SetCurrentFont();
    }

    public void PrevFont()
    {
        // Adding the count keeps the result non-negative; with 3 fonts, index 0 steps back to 2.
        CurrentFontIndex = (CurrentFontIndex - 1 + FontAssetList.Count) % FontAssetList.Count;
        SetCurrentFont();
    }

    private void SetCurrentFont()
    {
        Text.font = FontAssetList[CurrentFontIndex];
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            PrevFont();
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            NextFont();
        }
    }
}
