/*
 * Gives every renderer on this object and below one render queue at start.
 */
using UnityEngine;

public class MeshMasker : MonoBehaviour
{
    void Start()
    {
        Renderer[] mr = GetComponentsInChildren<Renderer>();
        foreach(Renderer o in mr){
            o.material.renderQueue = 3002;
        }
    }
}
