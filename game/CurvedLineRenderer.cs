/*
 * Keeps the list of points and the colour for that line. Setting new points, clearing them and
 * each result fade first kill the fade tween under this instance's own id. A killed fade never
 * reaches its completion, so it cannot clear points that were set after it started.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The line through the selected letters. After a word it takes the colour of the result and fades
/// out.
/// </summary>
public class CurvedLineRenderer : MonoBehaviour
{
    public Color color = Color.white;

    private readonly List<Vector3> points = new List<Vector3>();

    public List<Vector3> Points
    {
        get { return points; }
    }

    public void ResetPointsToLine()
    {
        HOTween.Kill(TweenId);
        points.Clear();
    }

    public void SetPointsToLine(List<Vector3> _points, Color _color)
    {
        HOTween.Kill(TweenId);
        points.Clear();
        points.AddRange(_points);
        color = _color;
    }

    public void RightLine()
    {
        FadeLine(new Color(59.0f / 255.0f, 173.0f / 255.0f, 10.0f / 255.0f, 1f));
    }

    public void WrongLine()
    {
        FadeLine(new Color(232.0f / 255.0f, 41.0f / 255.0f, 41.0f / 255.0f, 1f));
    }

    public void MultiplyRight()
    {
        FadeLine(new Color(250.0f / 255.0f, 152.0f / 255.0f, 2.0f / 255.0f, 1f));
    }

    public void ExtraLine()
    {
        FadeLine(new Color(61.0f / 255.0f, 193.0f / 255.0f, 242.0f / 255.0f, 1f));
    }

    private string TweenId
    {
        get { return string.Format("{0}line", GetInstanceID()); }
    }

    private void FadeLine(Color clr)
    {
        HOTween.Kill(TweenId);
        color = clr;
        // Color is a struct, so this changes only the local copy: the field keeps full alpha while
        // the tween's target has alpha 0.
        clr.a = 0f;
        // The full result colour holds for 0.3 seconds, then the alpha falls to 0 over 0.3
        // seconds, and completion empties the points.
        HOTween.To(this, 0.3f, new TweenParms().Prop("color", clr).Delay(0.3f).Id(TweenId).OnComplete(points.Clear));
    }
}
