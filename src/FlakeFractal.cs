/*
 * Builds a square mesh canvas in front of the main camera, sized to the shorter screen side, and
 * textures it with alternating black and white pixels that are rewritten every frame.
 * LowPollyCanvas is a vertex-coloured alternative that splits the same square into a grid of
 * separate quads. SetColor, SetAllColorsTo and SetAllColorsToTwo recolour those quads by writing
 * vertex colours in groups of four.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlakeFractal : MonoBehaviour {
    GameObject fractalCanvas;
    public Material vertexCanvasShader;
    public Material pixelCanvasShader;

    MeshFilter mf;
    /// <summary>
    /// Side length in pixels of the square canvas, taken as the smaller of screen width and height;
    /// it sizes both the quad and the texture.
    /// </summary>
    float cSize;

    float step;

    public float density = 50;

    public Texture2D tempTexture;

    MeshRenderer mr;

	void Start () {
        fractalCanvas = new GameObject("fractalCanvas");
        mf = fractalCanvas.AddComponent<MeshFilter>();
        mr = fractalCanvas.AddComponent<MeshRenderer>();

        cSize = 0;

        if (Screen.width > Screen.height)
        {
            cSize = Screen.height;
        }
        else
        {
            cSize = Screen.width;
        }

        // The converted world points become local vertex positions, so moving the object later
        // shifts the whole quad.
        Mesh m = new Mesh();

        m.vertices = new Vector3[] { Camera.main.ScreenToWorldPoint(new Vector2(0, 0)), //0
        Camera.main.ScreenToWorldPoint(new Vector2(0, cSize)), //1
        Camera.main.ScreenToWorldPoint(new Vector2(cSize, cSize)), //2
        Camera.main.ScreenToWorldPoint(new Vector2(cSize, 0))}; //3


        m.uv = new Vector2[]{new Vector2(0,0), //0
            new Vector2(0,1), //1
            new Vector2(1,1), //2
            new Vector2(1,0)}; //3

        m.triangles = new int[] { 0, 1, 2, 0, 2, 3 };

        m.RecalculateBounds();
        m.RecalculateNormals();

        mf.mesh = m;

        fractalCanvas.transform.position = new Vector3(4, 0, 1);
        mr.material = pixelCanvasShader;

        CreateTexture();
	}

    void CreateTexture()
    {
        Texture2D t2d = new Texture2D((int)cSize, (int)cSize);
        Color[] c = t2d.GetPixels();

        bool switchColors = false;

        // Colour alternates with the flat pixel index. GetPixels runs row by row, so an even side
        // such as 1080 starts every row on white and gives one-pixel vertical stripes, while an
        // odd side gives a checkerboard.
        for (int i = 0; i < c.Length; i++)
        {
            if (switchColors)
            {
                c[i] = Color.black;
            }
            else
            {
                c[i] = Color.white;
            }
            switchColors = !switchColors;
        }

        t2d.SetPixels(c);
        t2d.Apply();

        mr.material.mainTexture = t2d;
        tempTexture = t2d;
    }

    /// <summary>
    /// Kept between calls, so each frame continues from where the previous one stopped: with an
    /// even pixel count the image is identical every frame, and with an odd count it inverts every
    /// frame.
    /// </summary>
    bool paintBlack;

    void PaintChecker()
    {
        Color[] a = tempTexture.GetPixels();

        for (int i = 0; i < a.Length; i++)
        {
            if (paintBlack)
            {
                a[i] = Color.black;
            }
            else
            {
                a[i] = Color.white;
            }
            paintBlack = !paintBlack;
        }
        tempTexture.SetPixels(a);
        tempTexture.Apply();
    }

	void LowPollyCanvas () {
        fractalCanvas = new GameObject("fractalCanvas");
        mf = fractalCanvas.AddComponent<MeshFilter>();
        mr = fractalCanvas.AddComponent<MeshRenderer>();

        Mesh m = new Mesh();

        // With cSize 1080 and density 50, each cell is 21.6 pixels wide, which gives nominally 50
        // cells per row.
        step = cSize / density;
        List<Vector3> va = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int> tr = new List<int>();

        int vertoffset =0;
        for (float y = 0; y < cSize; y += step)
        {
            for (float x = 0; x < cSize; x += step)
            {
                // Each cell gets its own four vertices, shared with no neighbour, so it can take
                // one flat colour; every cell maps the full texture through its UVs.
                va.Add(Camera.main.ScreenToWorldPoint(new Vector2(x, y)));
                va.Add(Camera.main.ScreenToWorldPoint(new Vector2(x, y+step)));
                va.Add(Camera.main.ScreenToWorldPoint(new Vector2(x+step, y+step)));
                va.Add(Camera.main.ScreenToWorldPoint(new Vector2(x + step, y)));
                
                uv.Add(new Vector2(0, 0));
                uv.Add(new Vector2(0, 1));
                uv.Add(new Vector2(1, 1));
                uv.Add(new Vector2(1, 0));

                tr.Add(0+vertoffset);
                tr.Add(1+vertoffset);
                tr.Add(2+vertoffset);

                tr.Add(0+vertoffset);
                tr.Add(2 + vertoffset);
                tr.Add(3 + vertoffset);
                vertoffset += 4;
            }
        }

        m.vertices = va.ToArray();
       m.uv = uv.ToArray();
        m.triangles = tr.ToArray();
        mf.mesh = m;
        Color[] c = new Color[va.Count];

        for (int i = 0; i < c.Length; i++)
        {
            c[i] = new Color(0,0,0,0);
        }
        m.colors = c;

        m.RecalculateBounds();
        m.RecalculateNormals();

        mr.material = vertexCanvasShader;

        if (mf.mesh.colors.Length == 0)
        {
            c = new Color[mf.mesh.vertices.Length];
        }

        fractalCanvas.transform.position = new Vector3(4, 0, 1);
     SetAllColorsToTwo(Color.black, Color.white);
        SetColor(9, 9, Color.blue);
	}

    void SetColor(int x, int y, Color c)
    {
        Color[] cs = mf.mesh.colors;
        // There are four vertices per cell and density cells per row, so cell (9, 9) at density 50
        // starts at 36 + 1800 = 1836.
        int index = x*4 + y *(int)density* 4;

        // Cells past the end of the colour array are ignored instead of throwing.
        if ((index + 4) <= cs.Length)
        {
            cs[index] = c;
            cs[index + 1] = c;
            cs[index + 2] = c;
            cs[index + 3] = c;

            // Mesh.colors returns a copy, so the edited array must be assigned back to take
            // effect.
            mf.mesh.colors = cs;
        }
        
    }

    void SetAllColorsTo(Color c)
    {
        Color[] cs = mf.mesh.colors;
        for (int i = 0; i < cs.Length; i++)
        {
            cs[i] = c;
        }
        mf.mesh.colors = cs;
    }

    void SetAllColorsToTwo(Color c, Color c2)
    {
        Color[] cs = mf.mesh.colors;

        bool d = false;

            // Stepping by four colours whole cells, alternating per cell, with the first cell
            // getting c2. A mesh without vertex colours, such as the single quad from Start,
            // leaves the loop empty.
            for (int i = 0; i < cs.Length; i += 4)
            {
                if (d)
                {
                    cs[i] = c;
                    cs[i + 1] = c;
                    cs[i + 2] = c;
                    cs[i + 3] = c;
                }
                else
                {
                    cs[i] = c2;
                    cs[i+1] = c2;
                    cs[i+2] = c2;
                    cs[i+3] = c2;
                }
                d = !d;
            }
        mf.mesh.colors = cs;
    }

	void Update () {
        PaintChecker();
	}
}
