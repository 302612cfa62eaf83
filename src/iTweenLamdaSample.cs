/*
 * Starts two ping-pong iTween animations on cubes found by name and displays a counter the first
 * one updates. The first tweens a Vector3 and writes each value to its cube's position, and its
 * completion callback punches the cube's scale and increments the counter. The second scales the
 * other cube back and forth. OnGUI reads the counter every frame.
 */
using System;
using UnityEngine;

public class iTweenLamdaSample : MonoBehaviour
{
    void Start()
    {
        GameObject objectToMove = GameObject.Find("Cube1");
        GameObject objectToMove2 = GameObject.Find("Cube2");
        // Each lambda is cast to a delegate type because a lambda cannot be converted to object,
        // so it could not otherwise go into the Hash.
        iTween.ValueTo(objectToMove, iTween.Hash("from", Vector3.zero, "to", Vector3.forward * 10f,
                                                    "looptype", iTween.LoopType.pingPong,
                                                    "time", 1f,
                                                    "onupdate", (Action<Vector3>)((newVector3) => {
                                                        objectToMove.transform.position = newVector3;
                                                    }),
                                                    "oncomplete", (Action<Vector3>)((newVector3) => {
                                                        Debug.Log("OnComplete");
                                                        iTween.PunchScale(objectToMove, Vector3.one * 1.1f, 1f);
                                                        mLoopCount++;
                                                    })
        ));
        iTween.ScaleTo(objectToMove2, iTween.Hash("scale", Vector3.one * 2f,
                                                "looptype", iTween.LoopType.pingPong,
                                                "time", 0.5f,
                                                "onupdate", (Action<object>)((object aIgnoreObject) => {
                                                })
        ));
    }

    int mLoopCount = 0;
    void OnGUI()
    {
        // The button's click result is ignored, so it only serves to show the count.
        GUI.Button(new Rect(50, 50, 300, 50), "LoopCount:" + mLoopCount);
    }
}
