/*
 * Switches a hierarchy's color between named presets, instantly or through an iTween value tween,
 * writing every color through the required RecursivelyColorSetter. Presets are looked up by name
 * in a serialized list, and the first entry is the current color after Awake or Init. PlayTween
 * records the target name as current as soon as the tween starts, so StopCurrentTween and any
 * later PlayTween treat the target color as current. Outside play mode, OnDrawGizmos previews
 * debugColorName in the editor.
 */
using UnityEngine;
using System;
using System.Linq;


[RequireComponent(typeof(RecursivelyColorSetter))]
public class ToggleColorTweener : MonoBehaviour
{
    public enum State { Initial, Appear }

    [Serializable]
    public class NamedColors
    {
        [SerializeField]
        private NamedColor[] list;
        /// <summary>
        /// Array.Find returns null when no entry matches, so the string indexer yields null for
        /// unknown names.
        /// </summary>
        public NamedColor Find(string name) { return Array.Find(list, e => e.name == name); }
        public NamedColor this[int index] { get { return list[index]; } set { list[index] = value; } }
        public NamedColor this[string name] { get { return Find(name); } }
        public int Count { get { return list.Length; } }
    }
    [Serializable]
    public class NamedColor
    {
        public string name;
        public Color color;
        public float delay;
    }

    private Action<GameObject> AnimationCompleted;

    [SerializeField]
    NamedColors colors;
    [SerializeField]
    float time;
    [SerializeField]
    iTween.EaseType easetype;

    string currentColorName;
    RecursivelyColorSetter colorSetter;

    [SerializeField]
    string debugColorName;

    public string CurrentColorName { get { return currentColorName; } }


    void Awake()
    {
        if (colors.Count > 0)
        {
            currentColorName = colors[0].name;
        }
        colorSetter = GetComponent<RecursivelyColorSetter>();
    }

    public void Init()
    {
        if (colors.Count > 0)
        {
            currentColorName = colors[0].name;
        }
        AnimationCompleted = null;

        Set(currentColorName);
    }

    public void Set(string nextName)
    {
        SetColor(colors[nextName].color);
        currentColorName = nextName;
    }

    public void PlayTween(string nextName, Action<GameObject> AnimationCompleted = null)
    {
        this.AnimationCompleted = AnimationCompleted;

        var current = colors[currentColorName];
        var next = colors[nextName];
        if (next == null) { Debug.LogError("[ToggleColorTweener] " + nextName + " is not found"); return; }

        // Stopping any running tween and snapping to the current preset makes an interrupted tween
        // restart from that preset rather than from a mid-tween color.
        iTween.Stop(gameObject);
        SetColor(current.color);

        // The tween starts after next.delay seconds and reports each step to SetColor; when it
        // finishes, iTween sends OnAnimationCompleted to this GameObject.
        iTween.ValueTo(gameObject, iTween.Hash(
            "id" , name + "ValueTo" + next.name,
            "name", name + "ValueTo" + next.name,
            "from", current.color,
            "to", next.color,
            "time", time,
            "delay", next.delay,
            "easetype", easetype,
            "looptype", iTween.LoopType.none,
            "onupdate", new Action<Color>(SetColor),
            "oncomplete", "OnAnimationCompleted"
            ));

        // Set before the tween finishes, so later calls see the target as current.
        currentColorName = nextName;
    }

    public void StopCurrentTween()
    {
        iTween.Stop(gameObject);
        // currentColorName already holds the target, so stopping jumps straight to the target
        // color.
        Set(currentColorName);
    }

    void OnAnimationCompleted()
    {
        if (AnimationCompleted != null)
        {
            AnimationCompleted(gameObject);
        }
    }

    private void SetColor(Color c)
    {
        // Fetched lazily because the edit-mode gizmo path can run before Awake.
        if (colorSetter == null) { colorSetter = GetComponent<RecursivelyColorSetter>(); }
        colorSetter.SetColor(c);
    }

    void OnDrawGizmos()
    {
        if (Application.isPlaying) { return; }

        if (colorSetter == null) { colorSetter = GetComponent<RecursivelyColorSetter>(); }
        // With no debug name, Init applies the first preset as the preview.
        if (string.IsNullOrEmpty(debugColorName)) { Init(); }
        if (colors.Count <= 0) { return; }

        var color = colors[debugColorName];
        if (color == null) { return; }

        currentColorName = color.name;
        SetColor(color.color);
    }
}
