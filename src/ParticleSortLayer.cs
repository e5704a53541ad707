/*
 * At start, sets the renderer sorting layer of this object's ParticleSystem to the configured
 * name, if such a system exists.
 */
using UnityEngine;

public class ParticleSortLayer : MonoBehaviour
{
    public string sotringLayerName;
    private void Start()
    {
        if (GetComponent<ParticleSystem>() == null) return;

        GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = sotringLayerName;
    }
}
