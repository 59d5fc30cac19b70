/*
 * Plays a one-shot gulp shader effect on a mesh and then hides the object. Animate puts a copy of
 * the given material on the MeshRenderer and gives the shader the mesh's world height range.
 * Update advances _Progress by deltaTime times speed, and when it reaches 1 it restores the
 * original material, destroys the copy and deactivates the GameObject.
 */
using UnityEngine;

public class GulpBehaviour : MonoBehaviour
{
    private Material m_Instance;
    private MeshRenderer m_MeshRenderer;
    private Material m_OriginalMaterial;
    private bool m_Animate;

    private float m_Progress;
    public float Speed = 20.0f;

    public void Animate(Material gulpMaterial, float speed)
    {
        m_Instance = Instantiate<Material>(gulpMaterial);

        m_MeshRenderer = GetComponent<MeshRenderer>();
        // With no MeshRenderer the method returns before m_Animate is set, so Update does nothing.
        if (m_MeshRenderer == null)
            return;
        m_OriginalMaterial = m_MeshRenderer.sharedMaterial;
        m_MeshRenderer.material = m_Instance;

        m_Instance.SetFloat("_Base", m_MeshRenderer.bounds.min.y);
        m_Instance.SetFloat("_TotalHeight", m_MeshRenderer.bounds.max.y + 0.01f);

        m_Animate = true;
        Speed = speed;
        m_Progress = 0;
    }

    private void Update()
    {
        if (m_Animate == false)
            return;

        // Example: a speed of 2 finishes in about half a second.
        m_Progress += Time.deltaTime * Speed;
        m_Progress = Mathf.Clamp(m_Progress, 0f, 1f);
        m_Instance.SetFloat("_Progress", m_Progress);

        if (m_Progress >= 1f)
        {
            m_Animate = false;
            m_MeshRenderer.material = null;
            Destroy(m_Instance);
            m_MeshRenderer.sharedMaterial = m_OriginalMaterial;

            // These values are written to the original shared material, so every renderer using it
            // sees them.
            m_OriginalMaterial.SetFloat("_Base", -500);
            m_OriginalMaterial.SetFloat("_TotalHeight", -500);
            m_OriginalMaterial.SetFloat("_Progress", 0);

            gameObject.SetActive(false);
        }
    }
}
