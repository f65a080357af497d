/*
 * Builds a name-keyed lookup of the serialized post-effect passes, then picks render-buffer
 * divisors for each pass from the screen dpi, the graphics memory size and the device model, and
 * gives filter passes a render-texture provider on their camera. Each frame, OnRenderImage walks
 * the active passes in array order, keeps the output of the last one, blits it to the destination,
 * then discards the contents of every pass's render texture. Awake must run before rendering,
 * because the lookup, divisors and providers are all set there.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(Camera))]
public class PostEffectsController : MonoBehaviour
{
    public string name;
    /// <summary>
    /// These are matched as substrings of the lower-cased device model, so each entry must be lower
    /// case to match.
    /// </summary>
    private static string[] m_greyListPhones = new string[] { "tb2-x30f", "k7", "razr m" };
    [System.NonSerialized]
    public Dictionary<string, PostFX> m_postFxList = new Dictionary<string, PostFX>();
    public PostFX[] m_postFx = new PostFX[0];

    private void Awake()
    {
        m_postFxList.Clear();

        for (int index = 0, count = m_postFx.Length; index < count; index++)
        {
            // Dictionary.Add throws on a duplicate key, so two passes sharing an m_name stop Awake
            // here.
            m_postFxList.Add(m_postFx[index].m_name, m_postFx[index]);
        }

        for (int index = 0, count = m_postFx.Length; index < count; index++)
        {
            PostFX pfx = m_postFx[index];
            pfx.Init();

            float dpi = Screen.dpi;
            int memSize = SystemInfo.graphicsMemorySize;
            string devName = SystemInfo.deviceModel;
            bool isGrey = false;

            foreach (string s in m_greyListPhones)
            {
                if (devName.ToLower().Contains(s))
                {
                    isGrey = true;
                    break;
                }
            }

            float dividerWidth = 1.0f;
            float dividerHeight = 1.0f;

            // Values and names are both in declaration order, so option i uses two slots in
            // m_divisors: width at 2i and height at 2i+1.
            Array values = Enum.GetValues(typeof(PostFX.BufOpt));

            for (int i = 0, n = Enum.GetNames(typeof(PostFX.BufOpt)).Length; i < n; i++)
            {
                float widthDivisor = 1;
                float heightDivisor = 1;

                // For example, the third option gives fpos 4 and reads m_divisors[4] and [5]. The
                // array needs two entries per option, or the read throws.
                int fpos = i * 2;

                PostFX.BufOpt dp = (PostFX.BufOpt)values.GetValue(i);

                // The cut-off is 350, as the enum names say; a screen of exactly 350 dpi counts as
                // above.
                if (dp == PostFX.BufOpt.DpiAbove350 && dpi >= 350.0f)
                {
                    widthDivisor = pfx.m_divisors[fpos];
                    heightDivisor = pfx.m_divisors[fpos + 1];
                }

                if (dp == PostFX.BufOpt.DpiBelow350 && dpi < 350.0f)
                {
                    widthDivisor = pfx.m_divisors[fpos];
                    heightDivisor = pfx.m_divisors[fpos + 1];
                }

                if (dp == PostFX.BufOpt.MemLE256 && memSize <= 256)
                {
                    widthDivisor = pfx.m_divisors[fpos];
                    heightDivisor = pfx.m_divisors[fpos + 1];
                }

                if (dp == PostFX.BufOpt.MemG256 && memSize > 256)
                {
                    widthDivisor = pfx.m_divisors[fpos];
                    heightDivisor = pfx.m_divisors[fpos + 1];
                }

                // A grey-listed model also takes the grey-list option's divisors.
                if (dp == PostFX.BufOpt.OnGreyList && isGrey)
                {
                    widthDivisor = pfx.m_divisors[fpos];
                    heightDivisor = pfx.m_divisors[fpos + 1];
                }

                // use maximum required size
                if (dividerWidth < widthDivisor)
                {
                    dividerWidth = widthDivisor;
                }

                if (dividerHeight < heightDivisor)
                {
                    dividerHeight = heightDivisor;
                }
            }

            Debug.Log("Effect Pass " + pfx.m_name + " optmized buffer divisor to w" + dividerWidth + ", h" + dividerHeight);

            pfx.m_widthDivisor = dividerWidth;
            pfx.m_heightDivisor = dividerHeight;

            if (pfx.m_FxType == PostFX.FxType.Filter)
            {
                // Filter passes get their render texture from a provider on the pass's camera,
                // sized by these divisors.
                var tmp = pfx.m_camera.gameObject.GetOrAddComponent<CameraRTProvider>();
                tmp.Init(pfx.m_widthDivisor, pfx.m_heightDivisor, (int)pfx.m_depthAttachment, pfx.m_rtFormat, pfx.m_rtReadWriteFormat);
                pfx.SetCameraRTProvider(tmp);
            }
        }
    }

    private void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        // With no active pass this stays src, which is blitted on unchanged.
        RenderTexture lastRT = src;

        for (int index = 0, count = m_postFx.Length; index < count; index++)
        {
            PostFX pfx = m_postFx[index];

            if (!pfx.m_active)
            {
                continue;
            }

            if (pfx.m_FxType == PostFX.FxType.Filter)
            {
                // Filter passes are not rendered here. The texture the provider holds becomes the
                // current output.
                pfx.m_rt = pfx.m_cameraRtProvider.m_rt;

                lastRT = pfx.m_rt;
            }
            else
            {
                // The pass gets the whole name lookup, and what it returns becomes the current
                // output.
                lastRT = pfx.Render(m_postFxList);
            }
        }

        // Only the last active pass's texture is blitted to dest.
        Graphics.Blit(lastRT, dest);

        for (int index = 0, count = m_postFx.Length; index < count; index++)
        {
            PostFX pfx = m_postFx[index];

            // Passes whose m_rt was never set are skipped. The discard comes after the blit, so it
            // cannot clear the frame being shown.
            if (pfx.m_rt != null)
            {
                pfx.m_rt.DiscardContents();
            }
        }
    }
}
