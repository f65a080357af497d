/*
 * Checks the beam effect's timed sequence and the post-processing chain on the main camera. The
 * beam test samples the texture scale, particles and transform scale at set times, then checks
 * that the finished callback fires and the beam object is gone. The chain tests check the render
 * target sizes, which texture feeds the blur, and how the blur's width divisor is picked from
 * screen density, graphics memory and device model.
 */
using UnityEngine;
using Xunit;

public class EffectsTests : EngineTest
{
    static PostEffectsController Effects
    {
        get { return GameObject.Find("Main Camera").GetComponent<PostEffectsController>(); }
    }

    [Fact]
    public void TheBeamRunsItsTweensThenItsParticlesAndGoes()
    {
        StartGame();
        BeamController beam = Find("Beam").GetComponent<BeamController>();
        bool finished = false;
        beam.m_onFinished.Add(new EventDelegate(delegate { finished = true; }));
        beam.StartBeam();
        Material material = Find("Beam Mesh").GetComponent<MeshRenderer>().material;
        EngineLoop.Run(0.6f);
        // At 0.6 s the tweens are under way and no particles are alive; by 1.5 s the texture scale
        // is back at zero and the particles are playing.
        Assert.Equal(8f, material.mainTextureScale.x, 3);
        Assert.False(beam.m_particelSystem.IsAlive());
        EngineLoop.Run(0.9f);
        Assert.Equal(0f, material.mainTextureScale.x, 3);
        Assert.Equal(0.1f, Find("Beam").transform.localScale.y, 3);
        Assert.True(beam.m_particelSystem.IsAlive());
        Assert.False(finished);
        EngineLoop.Run(1.1f);
        Assert.True(finished);
        Assert.Null(Find("Beam"));
    }

    [Fact]
    public void ThePostEffectsChainTheScenePassIntoTheBlurThatPopupsAnimate()
    {
        StartGame();
        // One extra frame lets the render targets be created before they are compared.
        EngineLoop.RunFrame();
        PostFX scene = Effects.m_postFxList["Scene"];
        PostFX blur = Effects.m_postFxList["Blur"];
        Assert.Same(scene.m_cameraRtProvider.m_rt, scene.m_camera.targetTexture);
        // The scene target is full width, 1080, and the blur target is a quarter of 1920 high,
        // 480.
        Assert.Equal(1080, scene.m_rt.width);
        Assert.Equal(1920 / 4, blur.m_rt.height);
        Assert.Same(scene.m_rt, blur.m_material.GetTexture("_inputTexture0"));

        Tap("Button Upgrades");
        EngineLoop.Run(0.4f);
        // Opening a popup animates the blur to full strength within 0.4 s.
        Assert.Equal(1f, blur.m_material.GetFloat("_BlurAmount"));
    }

    [Fact]
    public void TheBlurBufferIsDividedByTheLargestDivisorTheScreenAndMemoryCallFor()
    {
        // Each tuple holds the dpi, the graphics memory in MB, the device model and the expected
        // divisor; for example, 300 dpi gives 2 with 1024 MB but 8 with 128 MB.
        var cases = new[] { (420f, 1024, "Desktop", 4f), (300f, 1024, "Desktop", 2f), (400f, 1024, "Desktop", 4f), (300f, 128, "Desktop", 8f), (420f, 1024, "Moto RAZR M", 8f) };
        try
        {
            foreach (var (dpi, memory, model, divisor) in cases)
            {
                Screen.dpi = dpi;
                SystemInfo.graphicsMemorySize = memory;
                SystemInfo.deviceModel = model;
                // Restart rebuilds the scene, so the divisor is chosen again from the new values.
                Restart();
                Assert.Equal(divisor, Effects.m_postFxList["Blur"].m_widthDivisor);
            }
        }
        finally
        {
            // Restores the screen and device values that the other tests run with.
            Screen.dpi = 420f;
            SystemInfo.graphicsMemorySize = 1024;
            SystemInfo.deviceModel = "Desktop stand-in";
        }
    }
}
