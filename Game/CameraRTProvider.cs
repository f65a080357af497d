using UnityEngine;

/// <summary> Makes its camera render into m_rt, a texture of the screen's size divided by the divisors given. </summary>
public class CameraRTProvider : MonoBehaviour
{
    public RenderTexture m_rt;

    public void Init(float widthDivisor, float heightDivisor, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
    {
        m_rt = new RenderTexture((int)(Screen.width / widthDivisor), (int)(Screen.height / heightDivisor), depth, format, readWrite);
        GetComponent<Camera>().targetTexture = m_rt;
    }
}
