/*
 * Searches a transform's descendants by name, depth first.
 */
using UnityEngine;

public class UITransformHelper : MonoBehaviour {
	public static Transform FindRecursively(Transform root, string name) {
        // Each child's name is checked before its subtree is searched, so the first match in child
        // order wins, and root itself is never matched.
        foreach(Transform rootChild in root){
            if(rootChild.name == name){
                return rootChild;
            }

            Transform subChild = UITransformHelper.FindRecursively(rootChild, name);
            if(subChild != null) {
                return subChild;
            }
        }

        return null;
	}

	/// <summary>
	/// Returns null when no transform matches; otherwise returns the component of type T on the
	/// match, which may itself be null.
	/// </summary>
	public static T FindRecursively<T>(Transform root, string name) where T:Component {
        Transform transform = UITransformHelper.FindRecursively(root, name);

        if(transform == null) {
            return null;
        }

        return transform.GetComponent<T>();
	}
}
