/*
 * Renders the surroundings into a cubemap render texture from this object's position and binds it
 * to the renderer's material under cubemapPropertyName. updateCubemap creates a hidden camera and
 * the texture on first use. Each LateUpdate then renders all six faces, or one face per frame.
 */
using UnityEngine;

public class EffectCubemapRender : MonoBehaviour
{
    private Camera customCamera;
    private RenderTexture renderTex;
    public bool renderOneFacePerFrame;
    private Renderer ren;
    public string cubemapPropertyName = "_Cube";
    public int cubemapSize = 256;

    void Start()
    {
        ren = this.GetComponent<Renderer>();
        // 63 sets all six face bits, so the first render fills the whole cubemap.
        updateCubemap(63);
    }

    void LateUpdate()
    {
        if (renderOneFacePerFrame)
        {
            int curCamId = Time.frameCount % 6;
            // The frame count picks one face in turn; for example, frame 14 gives 14 % 6 = 2, so
            // the mask is 1 << 2 = 4.
            int faceToRender = 1 << curCamId;
            updateCubemap(faceToRender);
        }
        else
        {
            updateCubemap(63);
        }
    }

    void updateCubemap(int faceMask)
    {
        if (!customCamera)
        {
            GameObject go = new GameObject("CubemapCamera", typeof(Camera));
            go.hideFlags = HideFlags.HideAndDontSave;
            go.transform.position = transform.position;
            go.transform.rotation = Quaternion.identity;
            customCamera = go.GetComponent<Camera>();
            customCamera.clearFlags = CameraClearFlags.SolidColor;
            customCamera.backgroundColor = Color.black;
            customCamera.nearClipPlane = 0.01f;
            customCamera.farClipPlane = 4f;
            // The camera stays disabled so it renders only through RenderToCubemap and never as a
            // scene camera.
            customCamera.enabled = false;
        }
        if (!renderTex)
        {
            // The texture's size is fixed here, so cubemapSize changes made after this point have
            // no effect.
            renderTex = new RenderTexture(cubemapSize, cubemapSize, 16);
            renderTex.isCubemap = true;
            renderTex.hideFlags = HideFlags.HideAndDontSave;
            ren.material.SetTexture(cubemapPropertyName, renderTex);
        }
        customCamera.transform.position = transform.position;
        customCamera.RenderToCubemap(renderTex, faceMask);
    }

    /// <summary>
    /// Both objects are destroyed on disable; the null checks in updateCubemap recreate them after
    /// the next enable.
    /// </summary>
    void OnDisable()
    {
        if (customCamera)
            DestroyImmediate(customCamera.gameObject);
        DestroyImmediate(renderTex);
    }
}
