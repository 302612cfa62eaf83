/*
 * Copies the bones of the object's SkinnedMeshRenderer into a list on Awake. It then logs a
 * great-grandparent's name together with the first vertex's first bone index.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoneCheck : MonoBehaviour
{
    public SkinnedMeshRenderer m_SMR;
    public List<Transform>     m_TransSMRList = new List<Transform>();

    void Awake()
    {
        m_SMR = this.gameObject.GetComponent<SkinnedMeshRenderer>();

        CheckBones();

        // Needs three ancestor levels and at least one bone weight, or this line throws.
        Debug.Log ( this.gameObject.transform.parent.parent.parent.name + ":" + 
                    m_SMR.sharedMesh.boneWeights[0].boneIndex0 );
    }

    void CheckBones()
    {
        foreach (Transform trans in m_SMR.bones)
        {
            m_TransSMRList.Add( trans );
        }
    }

}
