/*
 * Declares an empty component, so attaching it to an object adds no behaviour.
 */
using UnityEngine;

public class ShowBuildNumber : MonoBehaviour
{
}
