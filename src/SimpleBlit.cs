/*
 * Renders the camera image through TransitionMaterial when one is set, starting its _Cutoff at
 * zero on Awake.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SimpleBlit : MonoBehaviour
{

    public Material TransitionMaterial;

    void Awake()
    {
        if (TransitionMaterial != null)
            TransitionMaterial.SetFloat("_Cutoff", 0);
    }
	void OnRenderImage(RenderTexture src, RenderTexture dst)
	{
        if (TransitionMaterial != null)
            Graphics.Blit(src, dst, TransitionMaterial);
	}
}
