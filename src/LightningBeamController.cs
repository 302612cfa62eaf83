/*
 * Finds child transforms named Beam, collapses them to zero height on Awake, and when StartBeam is
 * called grows their Y scale to full length over about one second. The beams then hold at full
 * length until roughly three seconds have passed, after which the callback runs and the whole
 * object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class LightningBeamController : MonoBehaviour {
    /// <summary>
    /// Filled in child order by Awake; slots stay null when fewer Beam children exist, which
    /// SetBeamScale skips.
    /// </summary>
    Transform[] beams=new Transform[4];
    Collider[] colliders = new Collider[4];
    void Awake() {
        var children=GetComponentsInChildren<Transform>();
        var i=0;
        foreach(var child in children) {
            if(child.name=="Beam") {
                colliders[i] = child.GetComponent<CapsuleCollider>();
                beams[i++]=child;
            }
        }
        SetBeamScale(0.0f);
    }

    void SetBeamScale(float s) {
        foreach(var beam in beams) {
            if(beam!=null) beam.localScale = new Vector3(1f, s, 1f);
        }
    }

    void SetColliderActive(bool flag) {
        foreach(var col in colliders) {
            col.enabled = flag;
        }
    }

    public void StartBeam(System.Action oncomplete) {
        StartCoroutine(shot(oncomplete));
    }

    IEnumerator shot(System.Action oncomplete) {
        var timer = 0.0f;
        while(timer<=3.0f) {
            timer += Time.deltaTime;
            // The first beam's current length drives every beam, so at 60 fps each frame adds
            // about 0.0167 until the length clamps at 1.
            var beam_length = beams[0].localScale.y;
            if(beam_length <1.0f) {
                beam_length += Time.deltaTime;
                if(1.0f<=beam_length) {
                    beam_length = 1.0f;
                }
                SetBeamScale(beam_length);
            }
            yield return new WaitForEndOfFrame();
        }
        if(oncomplete!=null)
            oncomplete();
        Destroy(gameObject);
    }
}
