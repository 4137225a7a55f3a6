/*
 * Steps a scene's uniform scale, and an optional point light's range, up or down by fixed
 * increments, with each value clamped to its own minimum and maximum.
 */
using UnityEngine;

public class ScaleUpDownController : MonoBehaviour
{
    public float minScale;
    public float maxScale;
    public float scaleIncrease;
    public Transform scene;

    [Header("Point light scaling")]
    public Light pointLight;
    public float lighScaleIncrease;
    public float minLightScale;
    public float maxLightScale;

    public void ScaleUp()
    {
        scene.localScale = Vector3.one * Scale(true);
        // The light is optional; with none assigned, only the scene is scaled.
        if (pointLight != null)
        {
            pointLight.range = ScaleLight(true);
        }
    }

    public void ScaleDown()
    {
        scene.localScale = Vector3.one * Scale(false);
        if (pointLight != null)
        {
            pointLight.range = ScaleLight(false);
        }
    }

    private float Scale(bool inc)
    {
        // Only the x component is read as the current scale, so a non-uniform scale becomes
        // uniform. Example: x 1.0, step 0.25, max 1.2 gives 1.25, clamped to 1.2.
        return Mathf.Clamp(scene.localScale.x + (inc ? scaleIncrease : -scaleIncrease), minScale, maxScale);
    }
    private float ScaleLight(bool inc)
    {
        return Mathf.Clamp(pointLight.range + (inc ? lighScaleIncrease : -lighScaleIncrease), minLightScale, maxLightScale);
    }
}
