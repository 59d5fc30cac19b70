/*
 * Holds an inspector-assigned array of mesh filters; Awake runs nothing.
 */
using UnityEngine;

public class ReplaceMeshManager : MonoBehaviour {

    public MeshFilter[] tempMesh;

    void Awake ()
    {
	}
}
