/*
 * Adds a BoxCollider in Start so OnMouseUp can fire. A click then calls Animate on this object's
 * GulpBehaviour.
 */
using UnityEngine;

public class TestScriptForGultShader : MonoBehaviour
{
    public Material gulpMaterial;
    void Start()
    {
        gameObject.AddComponent<BoxCollider>();
    }

    private void OnMouseUp()
    {
        GetComponent<GulpBehaviour>().Animate(gulpMaterial, 1);
    }
}
