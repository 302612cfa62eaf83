/*
 * Sets this object's renderer material to the chosen shader on Awake, and again whenever Change is
 * called.
 */
using UnityEngine;

public class ShaderChanger : MonoBehaviour {

    [SerializeField] private Shader shader;

    private void Awake() {
        this.Change();
    }

    public void Change() {
        this.renderer.material.shader = shader;
    }
}
