// Plays the Unity player's part: builds the demo's scene with blank placeholder art, runs its frames
// until CameraRotator quits, and prints a line a second of game time in place of a screen.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Wires the demo scene by hand with AddComponent and field assignments. The scene has a camera
/// carrying CameraFov and CameraRotator, with skull ten units in front of it and skullJaw under
/// skull, then FlakePixelFractal, PixelToVoxel and FlakeFractal, each given blank materials and
/// empty clips. Main builds that scene and turns each command-line argument into a frame at which
/// Space is pressed. It then steps the player 1/60 s at a time until Application.Quit sets
/// QuitCalled, and finally saves the fractal's canvas. Painted and Cubes give the counts for the
/// report and for the tests.
/// </summary>
public static class Demo
{
    public static void BuildScene()
    {
        // Set before any component is added, because AddComponent calls Awake at once, so anything
        // Awake reads from Screen must already be in place.
        Player.SetScreenSize(640, 480);

        GameObject mainCamera = new GameObject("Main Camera");
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<CameraFov>();
        GameObject skull = new GameObject("skull");
        // The parent is set before localPosition, so (0, 0, 10) is taken in the camera's frame:
        // ten units along its z axis, wherever the camera later turns.
        skull.transform.parent = mainCamera.transform;
        skull.transform.localPosition = new Vector3(0, 0, 10);
        GameObject skullJaw = new GameObject("skullJaw");
        skullJaw.transform.parent = skull.transform;
        CameraRotator rotator = mainCamera.AddComponent<CameraRotator>();
        rotator.skull = skull.transform;
        rotator.skullJaw = skullJaw.transform;

        FlakePixelFractal fractal = new GameObject("FlakePixelFractal").AddComponent<FlakePixelFractal>();
        fractal.pixelCanvasShader = BlankMaterial();
        fractal.skyboxMaterial = BlankMaterial();
        fractal.cubeMaterial = BlankMaterial();
        fractal.mainAudioClip = new AudioClip();
        fractal.xmInst = new AudioClip();
        fractal.mainAudioFrac = true;
        fractal.thumphAudioFrac = true;

        new GameObject("PixelToVoxel").AddComponent<PixelToVoxel>();

        FlakeFractal checker = new GameObject("FlakeFractal").AddComponent<FlakeFractal>();
        checker.vertexCanvasShader = BlankMaterial();
        checker.pixelCanvasShader = BlankMaterial();
    }

    /// <summary>
    /// Only the shader's name is kept, so the material starts with no texture until a script sets
    /// one.
    /// </summary>
    public static Material BlankMaterial() => new Material(Shader.Find("Unlit/Texture"));

    /// <summary>
    /// The canvas pixels that are not the fractal's background colour.
    /// </summary>
    public static int Painted(FlakePixelFractal fractal) => fractal.tempTexture.GetPixels32().Count(p => !p.Equals(fractal.backgroundColor));

    /// <summary>
    /// The ?. makes a Cube without a parent compare as null, so only cubes parented to an object
    /// named "cubes" are counted.
    /// </summary>
    public static int Cubes() => Player.Find("Cube").Count(c => c.transform.parent?.gameObject.name == "cubes");

    static void Main(string[] args)
    {
        BuildScene();
        // Each argument is in seconds and is rounded to the nearest 60 Hz frame: "3.5" gives 210
        // and "0.01" gives 1. InvariantCulture keeps the dot as the decimal separator, and text
        // that is not a number throws before the first frame.
        int[] spaceFrames = args.Select(a => (int)Math.Round(double.Parse(a, CultureInfo.InvariantCulture) * 60)).ToArray();
        FlakePixelFractal fractal = FlakePixelFractal.instance;
        Camera camera = Camera.main;

        for (int frame = 0; !Player.QuitCalled; frame++)
        {
            // Press comes before Frame, so the key is down during that frame only. Two arguments
            // that round to the same frame give a single press.
            if (spaceFrames.Contains(frame))
            {
                Player.Press(KeyCode.Space);
            }
            Player.Frame(1 / 60f);

            // frame + 1 is the number of frames already run, so a line prints after frames 60, 120
            // and so on, labelled 1 s, 2 s and onward.
            if ((frame + 1) % 60 == 0)
            {
                AudioSource music = fractal.mainAudioSource;
                Console.WriteLine($"{(frame + 1) / 60,2} s  painted {Painted(fractal),6}  cubes {Cubes(),4}  camera {camera.transform.position} {camera.transform.localRotation}"
                    + $"  fov {camera.fieldOfView:F0}  pitch {music.pitch:F2}  volume {music.volume:F0}  audio sources {fractal.gameObject.GetComponents<AudioSource>().Length}");
            }
        }

        // Binary PPM: rows from the top, the texture's from the bottom.
        Texture2D canvas = fractal.tempTexture;
        Color32[] pixels = canvas.GetPixels32();
        using (FileStream file = File.Create("canvas.ppm"))
        {
            file.Write(Encoding.ASCII.GetBytes($"P6\n{canvas.width} {canvas.height}\n255\n"));
            for (int y = canvas.height - 1; y >= 0; y--)
            {
                for (int x = 0; x < canvas.width; x++)
                {
                    Color32 p = pixels[y * canvas.width + x];
                    // P6 takes three bytes a pixel, so alpha is dropped.
                    file.Write(new[] { p.r, p.g, p.b });
                }
            }
        }
        Console.WriteLine($"wrote canvas.ppm ({canvas.width} x {canvas.height})");
    }
}
