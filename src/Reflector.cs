/*
 * A marker component: a StageObjectBase that carries one gets a PlayerReflectionWeight of zero.
 */
using UnityEngine;

public class Reflector : MonoBehaviour {

}
