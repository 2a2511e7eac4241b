/*
 * Checks FlakePixelFractal's painting, clearing, audio and paint-mode switches by running frames
 * of Player on a fresh 64 by 64 scene. xUnit makes a new instance for each test, and the
 * constructor clears Player's static scene first. Because that scene is shared static state, the
 * assembly attribute turns off parallel test runs. Each test sets the fractal's public fields
 * before a frame and reads the shared texture back through GetPixels32 or Demo.Painted.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FlakePixelFractalTests
{
    /// <summary>
    /// One frame at 60 frames a second, the same step Demo uses.
    /// </summary>
    const float Frame = 1 / 60f;

    // The six seeds on a 64 pixel canvas.
    static readonly (int x, int y)[] Seeds = { (32, 32), (0, 0), (16, 16), (48, 48), (48, 16), (16, 48) };

    readonly FlakePixelFractal fractal;

    public FlakePixelFractalTests()
    {
        Player.Clear();
        Player.SetScreenSize(64, 64);
        new GameObject("Main Camera").AddComponent<Camera>();
        fractal = new GameObject("fractal").AddComponent<FlakePixelFractal>();
        fractal.pixelCanvasShader = Demo.BlankMaterial();
        fractal.skyboxMaterial = Demo.BlankMaterial();
        fractal.cubeMaterial = Demo.BlankMaterial();
    }

    [Fact]
    public void FirstFramePaintsEachSeedWithWrappedMirrorCopiesOnOneSharedTexture()
    {
        Player.Frame(Frame);

        Color32[] pixels = fractal.tempTexture.GetPixels32();
        foreach ((int x, int y) in Seeds)
        {
            // A negative index wraps by one length: (-16, -48) lands on 4096 - 3088, column 48 of row 15.
            foreach (int index in new[] { x + y * 64, -x - y * 64, -x + y * 64, x - y * 64 })
            {
                Assert.NotEqual(fractal.backgroundColor, pixels[index < 0 ? index + 64 * 64 : index]);
            }
        }
        // Assert.Same compares references, so the canvas material, all six skybox faces and the
        // cube material must hold the one texture object, not copies of it.
        Texture2D canvas = fractal.pixelCanvasShader.mainTexture;
        Assert.Same(fractal.tempTexture, canvas);
        Assert.Same(fractal.skyboxMaterial, RenderSettings.skybox);
        foreach (string face in new[] { "_FrontTex", "_BackTex", "_LeftTex", "_RightTex", "_UpTex", "_DownTex" })
        {
            Assert.Same(canvas, fractal.skyboxMaterial.GetTexture(face));
        }
        Assert.Same(canvas, fractal.cubeMaterial.mainTexture);
    }

    [Fact]
    public void SpaceClearsTheCanvasSoOnlyThatFramesWalkersAreLeft()
    {
        for (int i = 0; i < 30; i++)
        {
            Player.Frame(Frame);
        }
        // 6 * 2 * 4 = 48 is the most one frame can leave after a clear, so more than that after 30
        // frames shows that the drop after Space comes from clearing.
        Assert.True(Demo.Painted(fractal) > 6 * 2 * 4);

        Player.Press(KeyCode.Space);
        Player.Frame(Frame);

        // Six walkers, two steps a frame, four copies a step.
        Assert.InRange(Demo.Painted(fractal), 1, 6 * 2 * 4);
    }

    [Fact]
    public void MusicLoopsMutedWithoutMainAudioFracAndEachHitGoesThreeSecondsLater()
    {
        fractal.audioFrqLegacy = 1;
        // With mainAudioFrac still false, one quarter-second frame must start the music looping at
        // volume 0.
        Player.Frame(0.25f);
        AudioSource music = fractal.mainAudioSource;
        Assert.True(music.loop && music.isPlaying);
        Assert.Equal(0, music.volume);

        fractal.mainAudioFrac = true;
        fractal.thumphAudioFrac = true;
        // Frame i runs its updates at 0.25 + 0.25 i seconds, so this covers 0.25 s to 3.0 s.
        int[] sources = new int[12];
        for (int i = 0; i < sources.Length; i++)
        {
            Player.Frame(0.25f);
            sources[i] = fractal.gameObject.GetComponents<AudioSource>().Length;
        }

        Assert.Equal(1, music.volume);
        // A hit each second from 0.25 s on, each gone 3 s after it came.
        Assert.Equal(new[] { 2, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 3 }, sources);
        AudioSource hit = fractal.gameObject.GetComponents<AudioSource>()[1];
        Assert.Same(fractal.xmInst, hit.clip);
        Assert.True(hit.isPlaying);

        // Turning mainAudioFrac off again must mute the music by the next frame.
        fractal.mainAudioFrac = false;
        Player.Frame(0.25f);
        Assert.Equal(0, music.volume);
    }

    [Fact]
    public void EraseModeOnABlankCanvasEndsAndLeavesItBlank()
    {
        // On a canvas still all background, one frame of painting in the background colour is
        // expected to leave no painted pixel.
        fractal.paintWithBackgroundColor = true;
        Player.Frame(Frame);

        Assert.Equal(0, Demo.Painted(fractal));
    }

    [Fact]
    public void SubtractingRedDarkensABoxedInWalkersPixelsByTensOfRed()
    {
        fractal.backgroundColor = new Color32(100, 0, 0, 0);
        fractal.subtractingRed = true;
        Player.Frame(Frame);
        Color32[] before = fractal.tempTexture.GetPixels32();

        // With no pixel left in the background colour every walker is boxed in.
        fractal.backgroundColor = new Color32(0, 0, 0, 0);
        Player.Frame(Frame);
        Color32[] after = fractal.tempTexture.GetPixels32();

        int[] changed = Enumerable.Range(0, after.Length).Where(i => after[i] != before[i]).ToArray();
        Assert.NotEmpty(changed);
        foreach (int i in changed)
        {
            // The with expression copies the old pixel with only the new red, so this equality
            // checks that green, blue and alpha are unchanged.
            Assert.Equal(before[i] with { r = after[i].r }, after[i]);
            Assert.True(after[i].r < before[i].r && (before[i].r - after[i].r) % 10 == 0);
        }
    }

    [Fact]
    public void OldPainterPaintsThroughSetPixelWithWrappedMirrorCopies()
    {
        // On 66 pixels the seeds' mirror copies are not seeds themselves.
        Player.SetScreenSize(66, 66);
        fractal.useDumbSlowAndOldPixelPainter = true;
        Player.Frame(Frame);

        // Its walkers never leave their seeds, as it leaves the array unpainted.
        (int x, int y)[] seeds = { (33, 33), (0, 0), (16, 16), (49, 49), (49, 16), (16, 49) };
        foreach ((int x, int y) in seeds)
        {
            Assert.NotEqual(fractal.backgroundColor, (Color32)fractal.tempTexture.GetPixel(x, y));
            Assert.NotEqual(fractal.backgroundColor, (Color32)fractal.tempTexture.GetPixel((66 - x) % 66, (66 - y) % 66));
            Assert.NotEqual(fractal.backgroundColor, (Color32)fractal.tempTexture.GetPixel((66 - x) % 66, y));
            Assert.NotEqual(fractal.backgroundColor, (Color32)fractal.tempTexture.GetPixel(x, (66 - y) % 66));
        }
        // 18 = 6 seeds times 4 copies, less 3 each for (0, 0) and (33, 33), whose copies all fall
        // back on themselves on a 66 pixel canvas.
        Assert.Equal(18, Demo.Painted(fractal));
    }

    [Fact]
    public void AngkorwatalAddsTheFourDiagonalCopies()
    {
        fractal.angkorwatal = true;
        Player.Frame(Frame);

        // Near the centre only the centre walker paints: its seed and its next pixel give four
        // pixels with their mirror copies, and the diagonal copies add two.
        Color32[] pixels = fractal.tempTexture.GetPixels32();
        int nearCentre = 0;
        // The 5 by 5 box from 30 to 34 reaches two pixels out from the centre seed at (32, 32) on
        // every side.
        for (int y = 30; y <= 34; y++)
        {
            for (int x = 30; x <= 34; x++)
            {
                nearCentre += pixels[x + y * 64] != fractal.backgroundColor ? 1 : 0;
            }
        }
        Assert.Equal(6, nearCentre);
    }
}
