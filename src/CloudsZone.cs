/*
 * Scatters cloud prefabs over the opaque area of a mask sprite. Init divides the mask's pixel rect
 * into GridSizeW by GridSizeH cells and samples each cell's center pixel; cells at least
 * OpacityLimit opaque become world-space corners in FilledCells. CreateClouds then places one
 * jittered cloud per cell, or with FullRandom about CloudsPerCell times as many clouds at random
 * points in random cells. The mask texture must be readable for GetPixel.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudsZone : MonoBehaviour 
{
	#region Members
	
	private Vector2 _dXDy;

	public Sprite Mask;
	public bool FullRandom;
	public float ScaleFactor = 1f;
	public List<GameObject> CloudsPrefabs; 
	public int GridSizeW = 100;
	public int GridSizeH = 75;
	public float OpacityLimit = 0.5f;
	public float CloudsPerCell = 1.5f;

	public float maxDX = 0.75f;
	public float maxDY = 0.75f;

	public List<Vector2> FilledCells{ get; set; }

	#endregion

	#region MonoBehaviour events
	private void Start()
	{

		Init();
	}
	#endregion

	public void Init()
	{
		Rect mRect = Mask.rect;

		// Half a cell in world units at 100 pixels per unit. _dXDy is half the mask minus half a
		// cell, which shifts the grid to sit around the zone's origin: an 800 by 600 mask at scale
		// 1 with default cells gives (4 - 0.5, 3 - 0.375) = (3.5, 2.625).
		float dX = GridSizeW * ScaleFactor / 200f;
		float dY = GridSizeH * ScaleFactor / 200f;

		_dXDy = new Vector2(mRect.width / 2f / 100f * ScaleFactor - dX, mRect.height / 2f / 100f * ScaleFactor - dY);

		// PrepareFilledCells
		FilledCells = new List<Vector2>();

		// The width is cast to int before the integer division, so partial cells at the edge are
		// dropped: 850 pixels with 100-pixel cells gives 8 columns.
		int W = (int) mRect.width / GridSizeW;
		int H = (int) mRect.height / GridSizeH;

		Texture2D mTexture = Mask.texture;

		float dW = 100f / GridSizeW / ScaleFactor;
		float dH = 100f / GridSizeH / ScaleFactor;

		int cW = GridSizeW / 2;
		int cH = GridSizeH / 2;

		for (int j = 0; j < H; j++)
		{
			for (int i = 0; i < W; i++)
			{
				Color pix = mTexture.GetPixel((int)mRect.x + i * GridSizeW + cW, (int)mRect.y + j * GridSizeH + cH);

				if (pix.a >= OpacityLimit)
				{
					// i / dW equals i * GridSizeW * ScaleFactor / 100, so with defaults, column 3
					// starts at x = 3 world units.
					FilledCells.Add(new Vector2(i / dW, j / dH));
				}
			}
		}

		CreateClouds();
	}

	private void CreateClouds()
	{
		
		if (FullRandom)
		{
			// The cast truncates: 7 filled cells at 1.5 per cell give 10 clouds. The minimum is 1 when any cell is filled.
			int n = (int) (CloudsPerCell * FilledCells.Count);

			if (n <= 0 && FilledCells.Count > 0)
			{
				n = 1;
			}

			for (int i = 0; i < n; i++)
			{
				Vector2 p = FilledCells[Random.Range(0, FilledCells.Count)];

				float x = Random.Range(p.x, p.x + GridSizeW * ScaleFactor / 100f) - _dXDy.x;
				float y = Random.Range(p.y, p.y + GridSizeH * ScaleFactor / 100f) - _dXDy.y;

				Vector3 pos = new Vector3(x, y, 0f);

				CreateCloud(pos);
			}
		}
		else
		{
			for (int i = 0; i < FilledCells.Count; i++)
			{
				{
					// The z step of 0.0001 per cell gives each cloud its own depth, so later cells
					// sort consistently in front or behind.
					Vector3 pos = new Vector3(FilledCells[i].x - _dXDy.x + RandomDx(), FilledCells[i].y - _dXDy.y + RandomDy(), i * 0.0001f);
	
					CreateCloud(pos);
				}
			}
		}
	}

	private float RandomDx()
	{

		return (Random.Range(-maxDX, maxDX));
	}

	private float RandomDy()
	{
		
		return (Random.Range(-maxDY, maxDY));
	}

	private void CreateCloud(Vector3 pos)
	{
		GameObject cObj = Instantiate(CloudsPrefabs[Random.Range(0, CloudsPrefabs.Count)], Vector3.zero, Quaternion.identity) as GameObject;
		
		cObj.transform.SetParent(transform);
		cObj.transform.localPosition = pos;
	}
}
