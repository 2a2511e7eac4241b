/*
 * Turns a texture into a grid of cubes, one per pixel, whose depth is the rank of that pixel's
 * colour among the texture's distinct colours ordered by r + g + b. A first pass builds that
 * sorted list, and a second pass places and colours each cube under one parent.
 */
using UnityEngine;
using System.Collections.Generic;

public class PixelToVoxel : MonoBehaviour
{
		/// <summary>
		/// Builds a new list with color inserted before the first entry that has a larger r + g + b
		/// sum, so ties go after it: sums [0.5, 1.5] plus 1.0 give [0.5, 1.0, 1.5]. An exact
		/// duplicate returns the input list unchanged.
		/// </summary>
		private List<Color> PutColorInList (Color color, List<Color> sortedColors)
		{
				List<Color> ret = new List<Color> ();
		
				bool inserted = false;

				if (!sortedColors.Contains (color)) {
						for (int i=0; i<sortedColors.Count; i++) {
								float col = (sortedColors [i].r + sortedColors [i].g + sortedColors [i].b);
								float c = color.r + color.g + color.b;
								if (c < col && !inserted) {
										ret.Add (color);
										inserted = true;
								}
								ret.Add (sortedColors [i]);
						}

						if (!inserted) {
								ret.Add (color);
						}
				} else {
						ret = sortedColors;
				}

				return ret;
		}

		/// <summary>
		/// Returns the index of the first exact match, or the list count if nothing matches.
		/// </summary>
		private float GetVoxelLayer (List<Color> colors, Color color)
		{
				int layer = 0;

				foreach (Color col in colors) {
						if (col == color) {
								break;
						} else {
								layer++;
						}
				}

				return layer;
		}

		public static PixelToVoxel instance; 

		void Start ()
		{
				instance = this;
		} 

		public Texture2D texture2d;
		public Material mat; 

		public void CreateVoxelsFromT2d (Texture2D t2d)
		{
				Transform cubes = new GameObject ("cubes").transform;

				List<Color> colors = new List<Color> ();

				for (int x=0; x<t2d.width; x++) {
						for (int y=0; y<t2d.height; y++) {
								colors = PutColorInList (t2d.GetPixel (x, y), colors);
						}
				}

				for (int x=0; x<t2d.width; x++) {
						for (int y=0; y<t2d.height; y++) {
								GameObject cube = GameObject.CreatePrimitive (PrimitiveType.Cube);
								cube.transform.position = new Vector3 (x, y, GetVoxelLayer (colors, t2d.GetPixel (x, y)));
								cube.GetComponent<Renderer> ().material = new Material (Shader.Find ("Diffuse"));
								cube.GetComponent<Renderer> ().material.color = t2d.GetPixel (x, y);
								cube.transform.parent = cubes;
						}
				}

				// Shifting by half the size centres the image on the origin.
				cubes.Translate (-t2d.width / 2, -t2d.height / 2, 0);
		}

		void Update ()
		{
		}
}
