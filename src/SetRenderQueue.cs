using UnityEngine;

[AddComponentMenu("Effects/SetRenderQueue")]
[RequireComponent(typeof(Renderer))]
public class SetRenderQueue : MonoBehaviour 
{

    /// <summary>
    /// The render queue that's applied to the sharedMaterial when Start() is called.
    /// </summary>
    public int queue = 1;

    protected void Start()
    {
        // Returns without effect when there is no renderer or material.
        if (!renderer || !renderer.sharedMaterial) return;
        // Changes the shared material, so every renderer using it is affected.
        renderer.sharedMaterial.renderQueue = queue;
    }
}
