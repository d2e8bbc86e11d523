/*
 * Copies the inspector RGBA vector, scaled by multiplier, into the sibling Light2D's color and
 * sets its outer radius once at Start, in edit mode too.
 */
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine;

[ExecuteInEditMode]
public class AntiLight2D: MonoBehaviour
{
    public float outerRadius = 1f;
    public Vector4 hackColorRGBA;
    public float multiplier;

    void Start()
    {
        var frontLight = GetComponent<Light2D>();

        frontLight.color = new Color(hackColorRGBA.x, hackColorRGBA.y, hackColorRGBA.z, hackColorRGBA.w) * multiplier;
        frontLight.pointLightOuterRadius = outerRadius;
    }

}
