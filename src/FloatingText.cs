/*
 * Plays a one-shot animation on a UI element each time it is enabled: over Duration seconds it
 * moves, scales and recolors the element along the configured curves, then snaps to the curve
 * values at 1. Position comes either from the local position plus PositionOffset or, when
 * ShouldOverrideEndPosition is set, from the world position towards OverrideEndPosition. Colors
 * are applied through SetColor, which tints every listed Graphic and copies only the alpha onto
 * the listed shadows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FloatingText : MonoBehaviour
{
    [Header("Position")]
    public RectTransform       RectTransform;
    public AnimationCurve      PositionCurve;
    public AnimationCurve      ScaleCurve;
    [Header("Color")]
    public Gradient            Gradient;
    public AnimationCurve      ColorCurve;
    [Header("Components")]
    public Text      Text;
    public Canvas              MyCanvas;
    [Header("Override position")]
    public bool                ShouldOverrideEndPosition;
    public Vector3             OverrideEndPosition;
    [Header("Global")]
    public float               Duration      = 1f;
    public Vector3             PositionOffset = new Vector3(0f, 1f, 0);
    [Header("Scale")]
    public float               ScaleAmplitude = 1f;

    public List<Graphic>        GraphicsToColor        = new List<Graphic>();
    public List<Shadow> BaseMeshEffectToColorAlpha = new List<Shadow>();

    public Vector2 Position
    {
        get { return RectTransform.localPosition; }
        set { RectTransform.localPosition = value; }
    }

    public void SetStartingColors(Color c)
    {
        // The keys are edited in a local array and assigned back; only color keys change, so the
        // gradient keeps its alpha fade but takes the single color c.
        GradientColorKey[] colorKeys = Gradient.colorKeys;
        for (int i = 0; i < colorKeys.Length; i++)
        {
            colorKeys[i].color = c;
        }
        Gradient.colorKeys = colorKeys;
        SetColor(c);
    }

    private void SetColor(Color c)
    {
        for (var i = 0; i < GraphicsToColor.Count; i++)
        {
            GraphicsToColor[i].color = c;
        }

        for (var j = 0; j < BaseMeshEffectToColorAlpha.Count; j++)
        {
            var effectColor = BaseMeshEffectToColorAlpha[j].effectColor;
            effectColor.a = c.a;
            BaseMeshEffectToColorAlpha[j].effectColor = effectColor;
        }
    }

    private void OnEnable()
    {
        if (RectTransform == null)
        {
            RectTransform = GetComponent<RectTransform>();
        }

        SetColor(Gradient.Evaluate(0));
        MyCanvas.enabled = true;
        // Started by name, so the method CRT must keep that name.
        StartCoroutine("CRT");
    }

    private IEnumerator CRT()
    {
        // Position is a Vector2, so the start has z = 0 and writing Position drops the z of
        // PositionOffset.
        Vector3 startPosition = Position;
        Vector3 endPosition = startPosition + PositionOffset;

        if (ShouldOverrideEndPosition)
        {
            startPosition = RectTransform.position;
            endPosition = OverrideEndPosition;
        }
        float t = 0;
        while (t < Duration)
        {
            // progress runs from 0 up to just below 1; ColorCurve remaps it before it picks a
            // point on the gradient.
            float progress = t / Duration;
            SetColor(Gradient.Evaluate(ColorCurve.Evaluate(progress)));
            float scale = ScaleAmplitude * ScaleCurve.Evaluate(progress);
            RectTransform.localScale = new Vector3(scale, scale, scale);
            if (ShouldOverrideEndPosition)
            {
                RectTransform.position = Vector3.Lerp(startPosition, endPosition, PositionCurve.Evaluate(progress));
            }
            else
            {
                Position = Vector3.Lerp(startPosition, endPosition, PositionCurve.Evaluate(progress));
            }
            t += Time.deltaTime;
            yield return null;
        }
        // The loop stops before progress reaches 1, so the final frame is set explicitly; with
        // Duration 0 the loop is skipped and only this end state is applied.
        SetColor(Gradient.Evaluate(1f));
        float scaleEnd = ScaleAmplitude * ScaleCurve.Evaluate(1f);
        RectTransform.localScale = new Vector3(scaleEnd, scaleEnd, scaleEnd);
        if (ShouldOverrideEndPosition)
        {
            RectTransform.position = Vector3.Lerp(startPosition, endPosition, PositionCurve.Evaluate(1f));
        }
        else
        {
            Position = Vector3.Lerp(startPosition, endPosition, PositionCurve.Evaluate(1f));
        }
    }
}
