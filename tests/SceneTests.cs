/*
 * Checks PixelToVoxel's cubes, CameraFov, FlakeFractal's checker canvas and the demo's timeline
 * against Player. The constructor calls Player.Clear, so each test starts from an empty static
 * scene and a fresh Camera.main. The timeline test builds Demo's full scene, runs 60 frames a
 * second and stops at set times to read the palette, the cube count, the camera and the music
 * pitch.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests
{
    public SceneTests()
    {
        Player.Clear();
    }

    [Fact]
    public void VoxelsAreOneCubeAPixelAtTheDepthOfItsColoursBrightnessRank()
    {
        // The colours are built as Color32 and turned into Color, so 200 is read as 200/255.
        Color red = new Color32(200, 0, 0, 255);
        Color green = new Color32(0, 200, 0, 255);
        Color blue = new Color32(0, 0, 50, 255);
        Texture2D texture = new Texture2D(2, 2);
        // Rows from the bottom: red, blue, then green, red.
        texture.SetPixels(new[] { red, blue, green, red });

        new GameObject("voxels").AddComponent<PixelToVoxel>().CreateVoxelsFromT2d(texture);

        // Shifted by half the size. Blue is darkest; green ties with red and comes after it, as red was read first.
        var expected = new[] { (red, new Vector3(-1, -1, 1)), (blue, new Vector3(0, -1, 0)), (green, new Vector3(-1, 0, 2)), (red, new Vector3(0, 0, 1)) };
        var cubes = Player.Find("Cube").Select(c => (c.GetComponent<Renderer>().material.color, c.transform.position));
        // Both sides are sorted by position text, so the order in which the cubes were created
        // does not matter, and the tuples are compared field by field.
        Assert.Equal(expected.OrderBy(e => e.Item2.ToString()), cubes.OrderBy(c => c.position.ToString()));
        // Demo.Cubes counts only cubes under an object named "cubes", so this also checks that all
        // four were parented there.
        Assert.Equal(4, Demo.Cubes());
    }

    [Fact]
    public void CameraFovStartsAtTheCamerasFieldOfViewAndTheCameraFollowsIt()
    {
        GameObject gameObject = new GameObject("Main Camera");
        Camera camera = gameObject.AddComponent<Camera>();
        // The field of view is set before CameraFov is added, so the first frame must copy 45 into
        // fov rather than impose its own value.
        camera.fieldOfView = 45;
        CameraFov cameraFov = gameObject.AddComponent<CameraFov>();
        Player.Frame(1 / 60f);
        Assert.Equal(45, cameraFov.fov);

        cameraFov.fov = 70;
        Player.Frame(1 / 60f);
        Assert.Equal(70, camera.fieldOfView);
    }

    [Fact]
    public void CheckerCanvasIsBlackAndWhiteInTurnAndEachFrameInvertsAnOddCanvas()
    {
        Player.SetScreenSize(3, 3);
        new GameObject("Main Camera").AddComponent<Camera>();
        FlakeFractal checker = new GameObject("checker").AddComponent<FlakeFractal>();
        checker.pixelCanvasShader = Demo.BlankMaterial();

        Player.Frame(1 / 60f);
        Color[] first = checker.tempTexture.GetPixels();
        Player.Frame(1 / 60f);
        Color[] second = checker.tempTexture.GetPixels();

        // With 9 pixels in flat order, even indices are white after the first frame and black
        // after the second.
        for (int i = 0; i < 9; i++)
        {
            Assert.Equal(i % 2 == 0 ? Color.white : Color.black, first[i]);
            Assert.Equal(i % 2 == 0 ? Color.black : Color.white, second[i]);
        }
    }

    [Fact]
    public void TimelineSwapsThePaletteAt7MakesVoxelsAt16AndQuitsAt34()
    {
        Demo.BuildScene();
        FlakePixelFractal fractal = FlakePixelFractal.instance;
        Transform camera = Camera.main.transform;
        int frames = 0;
        void RunWhile(System.Func<bool> condition)
        {
            // The loop also stops once QuitCalled is set, so a later RunWhile adds no frames after
            // a quit.
            for (; condition() && !Player.QuitCalled; frames++)
            {
                Player.Frame(1 / 60f);
            }
        }

        RunWhile(() => frames < 6.9f * 60);
        Assert.True(Demo.Painted(fractal) > 1000);
        RunWhile(() => fractal.backgroundColor != fractal.backgroundColor2);
        // The palette swap must land within one frame of 420, which is 7 s.
        Assert.InRange(frames, 7 * 60 - 1, 7 * 60 + 1);
        Assert.Equal(fractal.detailColorMax2, fractal.detailColorMax);
        // Cleared at the change, so only that frame's walkers are left.
        Assert.InRange(Demo.Painted(fractal), 1, 6 * 2 * 4);

        RunWhile(() => frames < 16.1f * 60);
        Assert.Equal(1024, Demo.Cubes());
        Assert.NotEqual(Vector3.zero, camera.position);
        Assert.NotEqual(Quaternion.identity, camera.localRotation);
        Assert.NotEqual(1, fractal.mainAudioSource.pitch);

        // The quit must come between 33.9 s and 34.1 s, that is, between frames 2034 and 2046.
        RunWhile(() => frames < 33.9f * 60);
        Assert.False(Player.QuitCalled);
        RunWhile(() => frames < 34.1f * 60);
        Assert.True(Player.QuitCalled);
    }
}
