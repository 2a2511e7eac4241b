/*
 * Grows a pixel pattern on a square texture by moving six walkers one pixel at a time and painting
 * mirrored copies of each position. The same texture appears on a screen-aligned quad, the skybox
 * and a cube material. Start must build the canvas before the texture and the walkers, because
 * CreateCanvas sets cSize, which sizes both. Update runs timed repaint batches through FlakeFrac,
 * which edits the tempPixels buffer (or the texture directly in the old painter mode); the buffer
 * is then uploaded in one call. Update also plays sounds whose pitch drifts with the walkers' step
 * directions.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlakePixelFractal : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it holds the component whose Awake ran most recently.
    /// </summary>
    public static FlakePixelFractal instance;

    /// <summary>
    /// One GameObject per CreateCanvas call; mrs and mfs are parallel lists whose last entries
    /// belong to the newest canvas.
    /// </summary>
    private List<GameObject> fractalCanvases;
    public Material pixelCanvasShader;
    /// <summary>
    /// Side length in pixels of the square canvas and texture, and the row stride used for every
    /// flat pixel index.
    /// </summary>
    private float cSize;
    public Texture2D tempTexture;

    public Color32 backgroundColor2 = new Color32(0, 0, 0, 0);
    public Color32 detailColorMin2 = new Color32(85, 0, 0, 0);
    public Color32 detailColorMax2 = new Color32(255, 0, 0, 0);

    /// <summary>
    /// Marks empty pixels; walkers compare with Equals, so all four channels count, alpha included.
    /// </summary>
    public Color32 backgroundColor = new Color32(0, 0, 85, 0);
    public Color32 detailColorMin = new Color32(85, 0, 85, 0);
    public Color32 detailColorMax = new Color32(255, 0, 85, 0);

    float repaintTimer;
    public bool showCanvas = true;
    public float repaintTimerLegacy = 0.01337f;
    private List<MeshRenderer> mrs;
    private List<MeshFilter> mfs;
    /// <summary>
    /// Walker positions in pixel units; they are never wrapped, only the indices derived from them
    /// are.
    /// </summary>
    Vector2[] walkers;

    public bool angkorwatal = false;
    public int expensiveItterationLength = 2;

    public AudioClip xmInst;
    public AudioSource mainAudioSource;

    public AudioClip mainAudioClip;
    public bool mainAudioFrac = false;

    public bool thumphAudioFrac = false;


    public Material skyboxMaterial;

    /// <summary>
    /// CPU-side copy of the texture, cSize*cSize entries in row-major order.
    /// </summary>
    private Color32[] tempPixels;


    private void Awake()
    {
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {

        // The looping clip starts silent and keeps playing; Update only switches its volume
        // between 0 and 1.
        mainAudioSource = gameObject.AddComponent<AudioSource>();
        mainAudioSource.clip = mainAudioClip;
        mainAudioSource.loop = true;
        mainAudioSource.volume = 0f;
        mainAudioSource.Play();
        fractalCanvases = new List<GameObject>();
        mrs = new List<MeshRenderer>();
        mfs = new List<MeshFilter>();
        CreateCanvas(Vector3.zero);
        CreateTexture();

        // Start points are the centre, the origin corner and four quarter points, e.g. cSize 600
        // gives (300,300), (0,0), (150,150), (450,450), (450,150) and (150,450).
        walkers = new Vector2[]{
            new Vector2(cSize*0.5f, cSize*0.5f),
            new Vector2(0, 0),
            new Vector2(cSize*0.25f, cSize*0.25f),
            new Vector2(cSize*0.75f, cSize*0.75f),
            new Vector2(cSize*0.75f, cSize*0.25f),
            new Vector2(cSize*0.25f, cSize*0.75f),
        };

        SetupSkyMaterial();
    }

    void SetupSkyMaterial()
    {
        // One texture object fills all six skybox faces, the cube and the canvas, so each Apply in
        // Update refreshes all of them.
        skyboxMaterial.SetTexture("_FrontTex", tempTexture);
        skyboxMaterial.SetTexture("_BackTex", tempTexture);
        skyboxMaterial.SetTexture("_LeftTex", tempTexture);
        skyboxMaterial.SetTexture("_RightTex", tempTexture);
        skyboxMaterial.SetTexture("_UpTex", tempTexture);
        skyboxMaterial.SetTexture("_DownTex", tempTexture);
        RenderSettings.skybox = skyboxMaterial;

        cubeMaterial.mainTexture = tempTexture;
    }

    public Material cubeMaterial;

    void CreateCanvas(Vector3 worldPosition)
    {
        fractalCanvases.Add(new GameObject("fractalCanvas"));
        mrs.Add(fractalCanvases[fractalCanvases.Count - 1].AddComponent<MeshRenderer>());
        mfs.Add(fractalCanvases[fractalCanvases.Count - 1].AddComponent<MeshFilter>());

        cSize = 0;

        // Uses the smaller screen side, e.g. 1920x1080 gives 1080.
        if (Screen.width > Screen.height)
        {
            cSize = Screen.height;
        }
        else
        {
            cSize = Screen.width;
        }
        Mesh m = new Mesh();
        // Corners are the screen-pixel square from (0,0) to (cSize,cSize), converted through
        // Camera.main.
        m.vertices = new Vector3[]{
            Camera.main.ScreenToWorldPoint(new Vector2(0, 0)),
            Camera.main.ScreenToWorldPoint(new Vector2(0, cSize)),
            Camera.main.ScreenToWorldPoint(new Vector2(cSize, cSize)),
            Camera.main.ScreenToWorldPoint(new Vector2(cSize, 0)),
        };

        // UVs follow the vertex order, so texture pixel (0,0) sits on the first corner.
        m.uv = new Vector2[]{
            new Vector2(0, 0),
            new Vector2(0, 1),
            new Vector2(1, 1),
            new Vector2(1, 0),
        };

        // Two triangles share the 0–2 diagonal to form the quad.
        m.triangles = new int[]{ 0, 1, 2, 0, 2, 3 };
        m.RecalculateBounds();
        m.RecalculateNormals();
        mfs[mfs.Count - 1].mesh = m;
        // Vertices are already in world space, so a nonzero position shifts the quad further;
        // Start passes zero.
        fractalCanvases[fractalCanvases.Count - 1].transform.position = worldPosition;
        mrs[mrs.Count - 1].material = pixelCanvasShader;
        mrs[mrs.Count - 1].enabled = showCanvas;
    }
    /// <summary>
    /// Steps one walker by at most one pixel and paints its mirrored copies. The walker moves onto
    /// a non-background pixel when erasing, or onto a background pixel when drawing. The returned
    /// position is stored back into walkers by Update.
    /// </summary>
    Vector2 FlakeFrac(Vector2 lintVector)
    {
        Color32 paintColor;

        bool inTheVortex = false;

        if (subtractingRed)
        {
            paintColor = new Color32(255, 0, 0, 0);
        }
        else
        {
            // Byte bounds select the int overload, whose maximum is exclusive: red runs 85–254,
            // and equal bounds return that value.
            paintColor = new Color32((byte)Random.Range(detailColorMin.r, detailColorMax.r), (byte)Random.Range(detailColorMin.g, detailColorMax.g), (byte)Random.Range(detailColorMin.b, detailColorMax.b), (byte)Random.Range(detailColorMin.a, detailColorMax.a));
        }

        Vector2 initVect = lintVector;

        // Random picks can repeat, so the search stops only when all four neighbours have been
        // drawn at least once.
        bool[] triedDirections = new bool[4];

        int dirInt = 0;

        if (paintWithBackgroundColor)
        {
            paintColor = backgroundColor;

            // Erase mode steps until the walker lands on a non-background pixel; every try
            // restarts from initVect.
            while (tempPixels[ClampVector2ToIndexInsideOfArray(lintVector, tempPixels)].Equals(backgroundColor))
            {
                dirInt = Random.Range(0, 4);

                lintVector = initVect;

                if (dirInt == 0)
                {
                    lintVector.x += 1;
                    triedDirections[0] = true;
                }
                else if (dirInt == 1)
                {
                    lintVector.y += 1;
                    triedDirections[1] = true;
                }
                else if (dirInt == 2)
                {
                    lintVector.x -= 1;
                    triedDirections[2] = true;
                }
                else if (dirInt == 3)
                {
                    lintVector.y -= 1;
                    triedDirections[3] = true;
                }

                if (triedDirections[0] && triedDirections[1] && triedDirections[2] && triedDirections[3])
                {
                    // When stuck, pitch resets to 1 and the walker keeps the last neighbour it
                    // tried.
                    pitchType = 1;
                    break;
                }
            }
        }
        else
        {
            // Draw mode looks for a background neighbour instead.
            while (!tempPixels[ClampVector2ToIndexInsideOfArray(lintVector, tempPixels)].Equals(backgroundColor))
            {
                dirInt = Random.Range(0, 4);

                lintVector = initVect;

                if (dirInt == 0)
                {
                    lintVector.x += 1;
                    triedDirections[0] = true;
                }
                else if (dirInt == 1)
                {
                    lintVector.y += 1;
                    triedDirections[1] = true;
                }
                else if (dirInt == 2)
                {
                    lintVector.x -= 1;
                    triedDirections[2] = true;
                }
                else if (dirInt == 3)
                {
                    lintVector.y -= 1;
                    triedDirections[3] = true;
                }

                if (triedDirections[0] && triedDirections[1] && triedDirections[2] && triedDirections[3])
                {
                    pitchType = 1;

                    if (subtractingRed)
                    {
                        // Only a stuck walker in red mode darkens existing pixels instead of
                        // overwriting them.
                        inTheVortex = true;
                    }
                    break;
                }
            }
        }

        // If the loop never ran, dirInt stays 0, so the pitch still rises. Example: three +x steps
        // and one −y step move 1 to 1.02.
        if (dirInt == 0)
        {
            pitchType += 0.01f;
        }
        else if (dirInt == 1)
        {
            pitchType += 0.01f;
        }
        else if (dirInt == 2)
        {
            pitchType -= 0.01f;
        }
        else if (dirInt == 3)
        {
            pitchType -= 0.01f;
        }

        // The old painter writes straight into the texture; Update then only calls Apply.
        if (useDumbSlowAndOldPixelPainter)
        {
            tempTexture.SetPixel((int)lintVector.x, (int)lintVector.y, paintColor);
            tempTexture.SetPixel((int)lintVector.x * (-1), (int)lintVector.y * (-1), paintColor);
            tempTexture.SetPixel((int)lintVector.x * (-1), (int)lintVector.y, paintColor);
            tempTexture.SetPixel((int)lintVector.x, (int)lintVector.y * (-1), paintColor);
            if (angkorwatal)
            {
                tempTexture.SetPixel((int)lintVector.y, (int)lintVector.x, paintColor);
                tempTexture.SetPixel((int)lintVector.y * (-1), (int)lintVector.x * (-1), paintColor);
                tempTexture.SetPixel((int)lintVector.y * (-1), (int)lintVector.x, paintColor);
                tempTexture.SetPixel((int)lintVector.y, (int)lintVector.x * (-1), paintColor);
            }
        }
        else
        {
            // Negative coordinates wrap in SetPixelToPixelArray. With cSize 100 and (10,20),
            // (−10,20) gives index 1990 (column 90, row 19), and (−10,−20) gives −2010, which
            // wraps to 7990 (column 90, row 79).
            SetPixelToPixelArray((int)lintVector.x, (int)lintVector.y, paintColor, tempPixels, inTheVortex);
            SetPixelToPixelArray((int)lintVector.x * (-1), (int)lintVector.y * (-1), paintColor, tempPixels, inTheVortex);
            SetPixelToPixelArray((int)lintVector.x * (-1), (int)lintVector.y, paintColor, tempPixels, inTheVortex);
            SetPixelToPixelArray((int)lintVector.x, (int)lintVector.y * (-1), paintColor, tempPixels, inTheVortex);
            // Adds the same four points with x and y swapped, mirroring across the diagonal.
            if (angkorwatal)
            {
                SetPixelToPixelArray((int)lintVector.y, (int)lintVector.x, paintColor, tempPixels, inTheVortex);
                SetPixelToPixelArray((int)lintVector.y * (-1), (int)lintVector.x * (-1), paintColor, tempPixels, inTheVortex);
                SetPixelToPixelArray((int)lintVector.y * (-1), (int)lintVector.x, paintColor, tempPixels, inTheVortex);
                SetPixelToPixelArray((int)lintVector.y, (int)lintVector.x * (-1), paintColor, tempPixels, inTheVortex);
            }
        }

        return lintVector;
    }

    public bool useDumbSlowAndOldPixelPainter;

    public bool paintWithBackgroundColor = false;

    public bool subtractingRed = false;
    public int itterationCountHistory;

    void CreateTexture()
    {
        // Square RGBA32 texture with no mipmaps; point filtering keeps single pixels sharp when
        // scaled.
        Texture2D t2d = new Texture2D((int)cSize, (int)cSize, TextureFormat.RGBA32, false, false);
        t2d.filterMode = FilterMode.Point;

        Color32[] pixels = t2d.GetPixels32();

        for (int s = 0; s < pixels.Length; s++)
        {
            pixels[s] = backgroundColor;
        }
        // Keeps the filled array as the shared buffer that FlakeFrac edits and Update uploads.
        tempPixels = pixels;

        t2d.SetPixels32(pixels);
        t2d.Apply();
        // This is the material CreateCanvas puts on the quad.
        pixelCanvasShader.mainTexture = t2d;
        tempTexture = t2d;
    }

    void ClearScreen()
    {
        for (int d = 0; d < tempPixels.Length; d++)
        {
            tempPixels[d] = backgroundColor;
        }

        tempTexture.SetPixels32(tempPixels);
        tempTexture.Apply();
    }

    bool paintBlack = false;
    /// <summary>
    /// Alternates black and white in array order straight into the texture; in buffer mode the next
    /// repaint uploads tempPixels over it. paintBlack carries over between calls.
    /// </summary>
    void PaintChecker()
    {
        Color[] pixels = tempTexture.GetPixels();

        for (int s = 0; s < pixels.Length; s++)
        {
            if (paintBlack)
            {
                pixels[s] = Color.black;
            }
            else
            {
                pixels[s] = Color.white;
            }
            paintBlack = !paintBlack;
        }
        tempTexture.SetPixels(pixels);
        tempTexture.Apply();
    }

    /// <summary>
    /// Copies the 32x32 block at the texture centre into a new texture, e.g. from (524,524) when
    /// cSize is 1080, and hands it to PixelToVoxel. It reads the texture's CPU data, which each
    /// repaint refreshes.
    /// </summary>
    public void CreateVortex()
    {
        Texture2D currentreadtexture = new Texture2D(32, 32);
        currentreadtexture.SetPixels(tempTexture.GetPixels((int)(tempTexture.width * 0.5f) - 16, (int)(tempTexture.height * 0.5f) - 16, 32, 32));
        currentreadtexture.Apply();

        PixelToVoxel.instance.CreateVoxelsFromT2d(currentreadtexture);
    }

    public float audioFrqLegacy = 0.5f;

    private float pitchType = 1;
    /// <summary>
    /// Clears the buffer and returns the walkers to their start points; pitchType is left as it is.
    /// </summary>
    public void Restart()
    {
        ClearScreen();
        walkers = new Vector2[]{
            new Vector2(cSize*0.5f, cSize*0.5f),
            new Vector2(0, 0),
            new Vector2(cSize*0.25f, cSize*0.25f),
            new Vector2(cSize*0.75f, cSize*0.75f),
            new Vector2(cSize*0.75f, cSize*0.25f),
            new Vector2(cSize*0.25f, cSize*0.75f),
        };

        int rod = Random.Range(0, 4);
    }

    float audioFrqTimer;
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Restart();
        }

        repaintTimer -= Time.deltaTime;
        audioFrqTimer -= Time.deltaTime;
        if (repaintTimer <= 0)
        {
            // Adds the overshoot back, so −0.004 with interval 0.01337 becomes 0.00937. At most
            // one batch runs per frame, however long the frame was.
            repaintTimer = repaintTimerLegacy + repaintTimer;

            // With the defaults, a batch is 2 rounds × 6 walkers = 12 FlakeFrac calls.
            for (int l = 0; l < expensiveItterationLength; l++)
            {
                for (int g = 0; g < walkers.Length; g++)
                {
                    walkers[g] = FlakeFrac(walkers[g]);
                }
            }
            // Only buffer mode needs the upload; the old painter has already written the texture.
            if (!useDumbSlowAndOldPixelPainter)
            {
                tempTexture.SetPixels32(tempPixels);
            }
            tempTexture.Apply();
            itterationCountHistory++;
        }

        if (mainAudioFrac)
        {
            mainAudioSource.volume = 1;
        }
        else
        {
            mainAudioSource.volume = 0;
        }
        // The timer keeps counting down while this is off, so the first sound plays as soon as it
        // is enabled. The reset drops any overshoot.
        if (thumphAudioFrac && audioFrqTimer <= 0)
        {
            AudioSource audio = gameObject.AddComponent<AudioSource>();
            audio.clip = xmInst;
            audio.pitch = pitchType;
            audio.Play();
            // Each sound gets its own AudioSource, removed after 3 seconds, so overlapping sounds
            // can hold different pitches.
            GameObject.Destroy(audio, 3);
            audioFrqTimer = audioFrqLegacy;
        }
    }

    public int maxHistoryLength = 10;
    /// <summary>
    /// Turns a position into a row-major index and wraps it into the array, as SetPixelToPixelArray
    /// does.
    /// </summary>
    int ClampVector2ToIndexInsideOfArray(Vector2 v2, Color32[] pixelArray)
    {
        int x = (int)(v2.x);
        int y = (int)(v2.y);

        int index = x + y * (int)cSize;

        bool wrapping = true;

        int itterationLimit = 100;
        while (wrapping)
        {
            // Each pass tests the range, then adds or subtracts one array length, for up to 100
            // passes. With Length 10000: −50 becomes 9950, 25000 becomes 15000 then 5000, and
            // 10000 becomes 9999.
            wrapping = index < 0 || index > pixelArray.Length;

            itterationLimit--;
            if (itterationLimit == 0)
            {
                wrapping = false;
            }

            if (index < 0)
            {
                index = (pixelArray.Length) + index;
            }
            else if (index > pixelArray.Length)
            {
                index -= (pixelArray.Length);
            }
            // An index equal to Length does not pass the > test, so it is stepped back one.
            if (index == pixelArray.Length)
            {
                index -= 1;
            }
        }

        return index;
    }

    /// <summary>
    /// Wraps the index like ClampVector2ToIndexInsideOfArray, then writes c into the buffer, or
    /// darkens the pixel already there.
    /// </summary>
    void SetPixelToPixelArray(int x, int y, Color32 c, Color32[] pixelArray, bool subtractRed)
    {
        int index = x + y * (int)cSize;

        bool wrapping = true;

        int itterationLimit = 100;
        while (wrapping)
        {
            wrapping = index < 0 || index > pixelArray.Length;

            itterationLimit--;
            if (itterationLimit == 0)
            {
                wrapping = false;
            }

            if (index < 0)
            {
                index = (pixelArray.Length) + index;
            }
            else if (index > pixelArray.Length)
            {
                index -= (pixelArray.Length);
            }

            if (index == pixelArray.Length)
            {
                index -= 1;
            }
        }

        try
        {
            // Keeps the existing colour and lowers its red by 10; byte arithmetic wraps, so 5
            // becomes 251.
            if (subtractRed && !pixelArray[index].Equals(backgroundColor))
            {
                c = pixelArray[index];
                c.r -= 10;
                if (c.r < 0)
                {
                    c.r = 255;
                }
            }

            pixelArray[index] = c;
        }
        catch (System.Exception)
        {
            // Logs the inputs, the index, the length and the remaining pass count when the write
            // throws.
            Debug.Log(x + " " + y + " " + index + " " + pixelArray.Length + " itterationLimit: " + itterationLimit);
        }
    }


}
