/*
 * Extension helpers for Transform and GameObject: replace one axis of the world position, gather
 * transforms or components from a hierarchy by recursion, test facing direction, reset local
 * transform values, switch updating on or off for an object and its descendants, and search upward
 * or by name. GetAllComponents builds on GetAllTransforms and so only sees objects that have a
 * renderer. SetUpdateEnable calls itself on every child.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SetXYZが特に便利
/// </summary>
public static class TransformExtension
{
    
    /// <summary>
    /// Position is a struct copy, so a new vector is built and assigned back to move the object.
    /// </summary>
    public static void SetX(this Transform t, float x)
    {
        var pos = t.position;
        var newPosition = new Vector3(x, pos.y, pos.z);
        t.position = newPosition;
    }


    public static void SetY(this Transform t, float y)
    {
        var pos = t.position;
        var newPosition = new Vector3(pos.x, y, pos.z);
        t.position = newPosition;
    }

    public static void SetZ(this Transform t, float z)
    {
        var pos = t.position;
        var newPosition = new Vector3(pos.x, pos.y, z);
        t.position = newPosition;
    }

    /// <summary>
    /// 自分が持っている全てのTransformを取得する。
    /// </summary>
    /// <returns>The all transforms.</returns>
    /// <param name="t">The transform.</param>
    public static List<Transform> GetAllTransforms(this Transform t)
    {
        List<Transform> ret = new List<Transform>();

        // Only transforms whose object has a renderer are collected, but children are still
        // visited either way, so a renderer-less parent's rendered descendants are still included.
        if(t.renderer != null){
            ret.Add(t.transform);
        }

        foreach(Transform child in t){
            ret.AddRange(child.GetAllTransforms());
        }
        
        return ret;
    }

    /// <summary>
    /// 全ての子コンポーネントを取得
    /// </summary>
    /// <returns>The all components.</returns>
    /// <param name="t">T.</param>
    /// <typeparam name="T">コンポーネントの型があてはまる。</typeparam>
    public static List<T> GetAllComponents<T>(this Transform t) where T : Component
    {
    
        List<T> ret = new List<T>();

        foreach(Transform trans in t.GetAllTransforms()){
            // Only objects that passed the renderer filter in GetAllTransforms are checked here.
            Component c = trans.GetComponent<T>();
            if(c != null){
                ret.Add(trans.GetComponent<T>());
            }
        }

        return ret;
    }

    /// <summary>
    /// 指定したtransformのfront側にこのオブジェクトが存在するか
    /// </summary>
    /// <returns><c>true</c>, if front of was ised, <c>false</c> otherwise.</returns>
    /// <param name="t">T.</param>
    /// <param name="other">検査対象</param>
    public static bool IsFrontOf(this Transform t, Transform other)
    {
        // A positive dot product means the other object lies within 90 degrees of forward; if both
        // positions are equal, the normalized direction is zero, the dot is 0, and the result is
        // false.
        var dir = (other.position - t.position).normalized;
        var dot = Vector3.Dot(t.forward, dir );
        return dot > 0;
    }

    /// <summary>
    /// Restores the local transform to its default values relative to the parent.
    /// </summary>
    public static void ClearLocal(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }


    
    public static void SetUpdateEnable(this GameObject obj, bool enable)
    {
        var components = obj.GetComponents<MonoBehaviour>();
        foreach(var component in components){

            if(component == null){//まれにnullのことがある。
                continue;
            }

            var t = component.GetType();
            if(t == typeof(Renderer)){
                continue;
            }
            component.enabled = enable;
        }

        var animators = obj.GetComponents<Animator>();
        foreach(var a in animators){
            a.enabled = enable;
        }
        
        var emitters = obj.GetComponents<ParticleEmitter>();
        foreach(var em in emitters){
            em.enabled = enable;
        }

        var renderers = obj.GetComponents<TrailRenderer>();
        foreach(var re in renderers){
            re.enabled = enable;
        }

        var systems = obj.GetComponents<ParticleSystem>();
        foreach(var system in systems){

            // Particle systems are paused rather than disabled, so they resume from their current
            // state when re-enabled.
            if(enable){
                system.Play();
            }else{
                system.Pause();
            }
            
        }

        var childCount = obj.transform.GetChildCount();
        for(int i = 0; i < childCount; i++){
            var t = obj.transform.GetChild(i);

            if(t == null){
                continue;
            }

            t.gameObject.SetUpdateEnable(enable);
        }
    }

	/// <summary>
	/// Checks this transform first, then climbs through the parents one at a time, returning null
	/// once the root has no match.
	/// </summary>
	public static T GetComponentInParent<T> (this Transform t) where T : Component {
		var component = t.GetComponent<T>();

		if (component) {
			return component;
		}

		if (t.parent) {
			return t.parent.GetComponentInParent<T>();
		}

		return null;
	}

	/// <summary>
	/// 名前で子孫から探して T を返す (UITransformHelper.FindRecursively)
	/// </summary>
	public static T FindRecursively<T> (this Transform t, string name) where T : Component {
		// Only forwards the call to UITransformHelper with this transform and name.
		return UITransformHelper.FindRecursively<T>(t, name);
	}
}
