/*
 * Plays open and close animations on GUI objects, each written as a public static method that
 * takes the GameObject and is looked up by name at run time in ExecAnimation. Slide and scale
 * transitions first put the object at its start pose and then pass an iTween hash to MoveBy or
 * ScaleTo. Fades tween a plain float and write it as alpha into every exSprite, exSpriteBorder and
 * TextMesh that the object's transform yields. The In and Open methods end by sending the OnOpened
 * message name to the object, and the Out and Close methods send OnClosed, so the object can react
 * once the motion is over. The static EaseType sets the curve for the slide and height-scale
 * moves.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System.Collections;

public static class EX2D_GUITransition
{
    /// <summary>
    /// Curve shared by the four slides and both ScaleHeight transitions. Fades use linear and
    /// ScaleIn and ScaleOut use easeOutBack, whatever this is set to. Being static, a change
    /// affects every later call.
    /// </summary>
    public static iTween.EaseType EaseType = iTween.EaseType.easeInOutQuad;
    /// <summary>
    /// Message names given to iTween as oncomplete and used by DefaultOpen and DefaultClose, so the
    /// animated object needs a method with this name to learn that a transition finished.
    /// </summary>
    public static string OnOpened = "OnOpened";
    public static string OnClosed = "OnClosed";

    /// <summary>
    /// Finds a public static method of this class whose name equals iAnimation and invokes it with
    /// aObject as the only argument. A name with no matching method, or an exception thrown inside
    /// the transition, is caught and only logged, and the object stays as it was.
    /// </summary>
    public static void ExecAnimation(GameObject aObject, string iAnimation)
    {
        try
        {
            typeof(EX2D_GUITransition).GetMethod(iAnimation).Invoke(null, new[] { aObject });
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Uses the enum value's ToString name as the method name, so each member must spell a method
    /// of this class exactly.
    /// </summary>
    public static void ExecAnimation(GameObject aObject, GUI_TRANSITION iAnimation)
    {
        ExecAnimation(aObject, iAnimation.ToString());
    }

    /// <summary>
    /// Closes with no animation by sending OnClosed at once.
    /// </summary>
    public static void DefaultClose(GameObject aObject)
    {
        aObject.SendMessage(OnClosed);
    }

    public static void DefaultOpen(GameObject aObject)
    {
        aObject.SendMessage(OnOpened);
    }

    /// <summary>
    /// Starts the half-second wait on the first MonoBehaviour found on aObject. No message is sent
    /// when the wait ends. If the object has no MonoBehaviour, GetComponent gives null and the call
    /// throws, and ExecAnimation would log that.
    /// </summary>
    public static void Delay(GameObject aObject)
    {
        aObject.GetComponent<MonoBehaviour>().StartCoroutine(Delay());
    }

    public static IEnumerator Delay()
    {
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Sets every part fully transparent before the tween starts, so the first frame does not show
    /// the old alpha. It then tweens 0 to 1 over 0.25 s.
    /// </summary>
    public static void FadeIn(GameObject aObject)
    {
        SetAlphaToUIParts(aObject, 0f);
        // iTween hands each step's value to the onupdate delegate. The lambda captures aObject, so
        // the parts are collected again on every frame.
        var args = iTween.Hash("from", 0f,
                               "to", 1f,
                               "time", 0.25f,
                               "easetype", iTween.EaseType.linear,
                               "onupdate", (System.Action<float>)((float val) => { SetAlphaToUIParts(aObject, val); }),
                               "oncomplete", OnOpened);
        iTween.ValueTo(aObject, args);
    }

    /// <summary>
    /// Does not reset alpha first, so it always tweens from 1. A half-faded object therefore jumps
    /// to opaque on the first step.
    /// </summary>
    public static void FadeOut(GameObject aObject)
    {
        var args = iTween.Hash("from", 1f,
                               "to", 0f,
                               "time", 0.25f,
                               "easetype", iTween.EaseType.linear,
                               "onupdate", (System.Action<float>)((float val) => { SetAlphaToUIParts(aObject, val); }),
                               "oncomplete", OnClosed);
        iTween.ValueTo(aObject, args);
    }

    public static void LeftIn(GameObject aObject)
    {
        // Overwriting localPosition also zeroes y and z. The object starts at (1000,0,0), and the
        // -1000 x move over 0.5 s ends it at the local origin.
        aObject.transform.localPosition = Vector3.right * 1000;
        var args = iTween.Hash("amount", Vector3.right * -1000,
                               "time", 0.5f,
                               "easetype", EaseType,
                               "oncomplete", OnOpened);
        iTween.MoveBy(aObject, args);
    }
    
    public static void LeftOut(GameObject aObject)
    {
        // Moves 1000 units left from wherever the object is, for example from x 0 to x -1000.
        // Position is not reset first.
        var args = iTween.Hash("amount", Vector3.right * -1000,
                               "time", 0.5f,
                               "easetype", EaseType,
                               "oncomplete", OnClosed);
        iTween.MoveBy(aObject, args);
    }

    public static void RightIn(GameObject aObject)
    {
        // Mirror of LeftIn. The object starts at x -1000, and an amount of Vector3.left * -1000,
        // which is (1000,0,0), brings it to x 0.
        aObject.transform.localPosition = Vector3.left * 1000;
        var args = iTween.Hash("amount", Vector3.left * -1000,
                               "time", 0.5f,
                               "easetype", EaseType,
                               "oncomplete", OnOpened);
        iTween.MoveBy(aObject, args);
    }

    public static void RightOut(GameObject aObject)
    {
        // An amount of (1000,0,0) moves the object 1000 units to the right of its current place.
        var args = iTween.Hash("amount", Vector3.left * -1000,
                               "time", 0.5f,
                               "easetype", EaseType,
                               "oncomplete", OnClosed);
        iTween.MoveBy(aObject, args);
    }

    public static void UpIn(GameObject aObject)
    {
        // Starts at y -1000 and moves up by 1000 to the local origin.
        aObject.transform.localPosition = Vector3.down * 1000;
        var args = iTween.Hash("amount", Vector3.down * -1000,
                               "time", 0.5f,
                               "easetype", EaseType,
                               "oncomplete", OnOpened);
        iTween.MoveBy(aObject, args);
    }

    public static void UpOut(GameObject aObject)
    {
        // Moves up by 1000 from the current position, without a reset.
        var args = iTween.Hash("amount", Vector3.down * -1000,
                               "time", 0.5f,
                               "easetype", EaseType,
                               "oncomplete", OnClosed);
        iTween.MoveBy(aObject, args);
    }

    public static void DownIn(GameObject aObject)
    {
        // Starts at y 1000 and moves down by 1000 to the local origin.
        aObject.transform.localPosition = Vector3.up * 1000;
        var args = iTween.Hash("amount", Vector3.up * -1000,
                               "time", 0.5f,
                               "easetype", EaseType,
                               "oncomplete", OnOpened);
        iTween.MoveBy(aObject, args);        
    }

    public static void DownOut(GameObject aObject)
    {
        // Moves down by 1000 from the current position, without a reset.
        var args = iTween.Hash("amount", Vector3.up * -1000,
                               "time", 0.5f,
                               "easetype", EaseType,
                               "oncomplete", OnClosed);
        iTween.MoveBy(aObject, args);
    }

    public static void ScaleHeightIn(GameObject aObject)
    {
        // Centres the object and flattens y to 0, then scales to (1,1,1) over 0.5 s so it grows
        // vertically.
        aObject.transform.localPosition = Vector3.zero;
        aObject.transform.localScale = new Vector3(1, 0, 1);
        var args = iTween.Hash("scale", Vector3.one,
                               "time", 0.5f,
                               "easetype", EaseType,
                               "oncomplete", OnOpened);
        iTween.ScaleTo(aObject, args);
    }

    /// <summary>
    /// Scales from whatever the current scale is, over 0.5 s with the shared curve.
    /// </summary>
    public static void ScaleHeightOut(GameObject aObject)
    {
        // This collapses z as well as y, and on completion it sends OnClosed.
        var args = iTween.Hash("scale", new Vector3(1, 0, 0),
                               "time", 0.5f,
                               "easetype", EaseType,
                               "oncomplete", OnClosed);
        iTween.ScaleTo(aObject, args);
    }

    public static void ScaleIn(GameObject aObject)     
    {
        // Centres the object and collapses it to zero scale, then grows it to one in 0.2 s.
        // easeOutBack overshoots past one before settling.
        aObject.transform.localPosition = Vector3.zero;
        aObject.transform.localScale = Vector3.zero;
        var args = iTween.Hash("scale", Vector3.one,
                               "time", 0.2f,
                               "easetype", iTween.EaseType.easeOutBack,
                               "oncomplete", OnOpened);
        iTween.ScaleTo(aObject, args);
    }

    public static void ScaleOut(GameObject aObject)
    {
        // Shrinks to zero in 0.2 s with easeOutBack, which overshoots its end value before it
        // settles.
        var args = iTween.Hash("scale", Vector3.zero,
                               "time", 0.2f,
                               "easetype", iTween.EaseType.easeOutBack,
                               "oncomplete", OnClosed);
        iTween.ScaleTo(aObject, args);
    }

    /// <summary>
    /// Collects the three kinds of renderable part through the transform's GetAllComponents
    /// extension and writes the alpha into each. Fades call this on every tween frame.
    /// </summary>
    private static void SetAlphaToUIParts(GameObject aObject, float alpha)
    {
        var sprites = aObject.transform.GetAllComponents<exSprite>();
        var borders = aObject.transform.GetAllComponents<exSpriteBorder>();
        var labels = aObject.transform.GetAllComponents<TextMesh>();
        SetAlphaToExSprites(sprites, alpha);
        SetAlphaToExBorders(borders, alpha);
        SetAlphaToTextMesh(labels, alpha);
    }

    private static void SetAlphaToExSprites(List<exSprite> sprites, float alpha)
    {
        foreach (var sprite in sprites)
        {
            // Color is a struct, so it is copied, its alpha changed and the copy assigned back.
            // Commit is called after the sprite's color is set.
            var color = sprite.color;
            color.a = alpha;
            sprite.color = color;
            sprite.Commit();
        }
    }

    private static void SetAlphaToExBorders(List<exSpriteBorder> borders, float alpha)
    {
        foreach (var border in borders)
        {
            // Same copy, change and assign step for borders, followed by Commit.
            var color = border.color;
            color.a = alpha;
            border.color = color;
            border.Commit();
        }
    }

    private static void SetAlphaToTextMesh(List<TextMesh> labels, float alpha)
    {
        foreach (var label in labels)
        {
            // TextMesh gets only the colour write-back, with no Commit call.
            var color = label.color;
            color.a = alpha;
            label.color = color;
        }
    }
}
