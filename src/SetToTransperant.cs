/*
 * At Awake, switches every material on this object's MeshRenderers and its children's to
 * premultiplied-alpha transparent blending and sets each colour's alpha to transperantValue.
 */
using UnityEngine;

/// <summary>All child meshes will be changed to transperant standard shader material</summary>
public class SetToTransperant : MonoBehaviour
{
    public float transperantValue = 0.4f;

    public void Awake()
    {
        var meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();
        for (int m = 0; m < meshRenderers.Length; m++)
        {
            // Reading renderer.materials gives per-renderer instances, so shared material assets
            // are left unchanged.
            for (int j = 0; j < meshRenderers[m].materials.Length; j++)
            {
                Material mat = meshRenderers[m].materials[j];
                mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                // Depth writes are turned off so the see-through surfaces do not hide what lies
                // behind them.
                mat.SetInt("_ZWrite", 0);
                mat.DisableKeyword("_ALPHATEST_ON");
                mat.DisableKeyword("_ALPHABLEND_ON");
                mat.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                // 3000 is Unity's Transparent queue, so these draw after opaque geometry.
                mat.renderQueue = 3000;

                Color color = mat.GetColor("_Color");
                // Alpha is replaced rather than multiplied, whatever it was before.
                color.a = transperantValue;
                mat.SetColor("_Color", color);
            }
        }
    }
}
