/*
 * Builds the map's tile grid from a JSON array of tile entries and keeps it in a TileGrid keyed by
 * grid position. Init clears the old grid, creates one tile per entry and forwards each tile's
 * click to OnClickTile, then runs InitRoads over the occupied cells, fills empty cross arms around
 * the origin and extends them past the data's edges with default tiles. The final bounds size and
 * centre the background and the grid lines, which the M key toggles while GameClient debug is on.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class EvilWaveTileManager : MonoBehaviour
{
	/// <summary>
	/// Its rect starts as the zero rectangle at the origin and SetTile only widens it, so it holds
	/// the origin and the inclusive bounds of every stored tile.
	/// </summary>
	public class TileGrid
	{
		public RectInt rect;

		private Dictionary<int, EvilWaveMapTile> tiles = new Dictionary<int, EvilWaveMapTile>();

		public void SetTile(EvilWaveMapTile tile)
		{
			if (tile.gridPosition.x < rect.xMin)
			{
				rect.xMin = tile.gridPosition.x;
			}
			if (tile.gridPosition.x > rect.xMax)
			{
				rect.xMax = tile.gridPosition.x;
			}
			if (tile.gridPosition.y < rect.yMin)
			{
				rect.yMin = tile.gridPosition.y;
			}
			if (tile.gridPosition.y > rect.yMax)
			{
				rect.yMax = tile.gridPosition.y;
			}
			// Keys are y * 1000 + x, so (3, -2) maps to -1997; keys stay distinct while x spans
			// fewer than 1000 values. A tile at an occupied position replaces the stored one
			// without destroying it.
			tiles[tile.gridPosition.y * 1000 + tile.gridPosition.x] = tile;
		}

		public void Clear()
		{
			foreach (KeyValuePair<int, EvilWaveMapTile> pair in tiles)
			{
				UnityEngine.Object.Destroy(pair.Value.gameObject);
			}
			tiles.Clear();
			rect.x = rect.y = rect.width = rect.height = 0;
			GameClient.Instance.GC(true);
		}

		public EvilWaveMapTile GetTile(Vector2Int gridPos)
		{
			if (tiles.ContainsKey(gridPos.y * 1000 + gridPos.x))
			{
				return tiles[gridPos.y * 1000 + gridPos.x];
			}
			return null;
		}

		/// <summary>
		/// Visits every cell of the inclusive rectangle row by row, passing null for empty cells,
		/// which is why Init uses t?.InitRoads().
		/// </summary>
		public void Traverse(Action<EvilWaveMapTile> cb)
		{
			for (int y = rect.yMin; y <= rect.yMax; y++)
			{
				for (int x = rect.xMin; x <= rect.xMax; x++)
				{
					cb(GetTile(new Vector2Int(x, y)));
				}
			}
		}
	}

	public Transform tileRoot;

	public GameObject tilePrefab;

	public UISprite background;

	public UIAtlas buildings;

	public Texture lineTexture;

	private GameObject LinesParent;

	private TileGrid tileGrid = new TileGrid();

	public Vector2Int BorderWidth = new Vector2Int(2, 2);

	public event EvilWaveMapTile.ClickMapTileEventHandle OnClickTile;

	public void Init(JsonData mapData)
	{
		tileGrid.Clear();
		for (int i = 0; i < mapData.Count; i++)
		{
			var tile = generateTile(mapData[i]);
			tile.OnClickTile += delegate(Vector2Int pos)
			{
				OnClickTile?.Invoke(pos);
			};
			tileGrid.SetTile(tile);
		}
		tileGrid.Traverse(delegate(EvilWaveMapTile t)
		{
			t?.InitRoads();
		});
		// RectInt is a struct, so this is a copy of the bounds of the data tiles alone, taken
		// before any default tiles are added.
		RectInt rect = tileGrid.rect;
		// Fills empty cells on the horizontal arm x = ±1..±3 and the vertical arm y = ±1..±2 with
		// default tiles.
		for (int k = 1; k <= 3; k++)
		{
			Vector2Int armPos = new Vector2Int(k, 0);
			if (tileGrid.GetTile(armPos) == null)
			{
				tileGrid.SetTile(generateDefaultTile(armPos));
			}
			armPos = new Vector2Int(-k, 0);
			if (tileGrid.GetTile(armPos) == null)
			{
				tileGrid.SetTile(generateDefaultTile(armPos));
			}
		}
		for (int j = 1; j <= 2; j++)
		{
			Vector2Int armPos = new Vector2Int(0, j);
			if (tileGrid.GetTile(armPos) == null)
			{
				tileGrid.SetTile(generateDefaultTile(armPos));
			}
			armPos = new Vector2Int(0, -j);
			if (tileGrid.GetTile(armPos) == null)
			{
				tileGrid.SetTile(generateDefaultTile(armPos));
			}
		}
		// Border tiles start just outside the current bounds, so their cells are always empty, and
		// are added only on sides where the data itself reaches two or more cells from the origin:
		// data xMin of -4 with BorderWidth.x of 2 adds (-5, 0) and (-6, 0), while data xMin of -1
		// adds none on that side.
		int xMin = tileGrid.rect.xMin;
		int xMax = tileGrid.rect.xMax;
		for (int l = 0; l < BorderWidth.x; l++)
		{
			if (rect.xMin <= -2)
			{
				tileGrid.SetTile(generateDefaultTile(new Vector2Int(xMin - (l + 1), 0)));
			}
			if (rect.xMax >= 2)
			{
				tileGrid.SetTile(generateDefaultTile(new Vector2Int(xMax + (l + 1), 0)));
			}
		}
		int yMin = tileGrid.rect.yMin;
		int yMax = tileGrid.rect.yMax;
		for (int m = 0; m < BorderWidth.y; m++)
		{
			if (rect.yMin <= -2)
			{
				tileGrid.SetTile(generateDefaultTile(new Vector2Int(0, yMin - (m + 1))));
			}
			if (rect.yMax >= 2)
			{
				tileGrid.SetTile(generateDefaultTile(new Vector2Int(0, yMax + (m + 1))));
			}
		}
		// Width counts steps between the inclusive edges, so adding 180 covers every cell: bounds
		// -6..6 give 12 * 180 + 180 = 2340, thirteen cells of 180 units.
		background.transform.localScale = new Vector3(tileGrid.rect.width * 180f + 180f, tileGrid.rect.height * 180f + 180f, 1f);
		background.transform.localPosition = new Vector3(tileGrid.rect.center.x * 180f, tileGrid.rect.center.y * 180f, 0f);
		SetLine();
		// Clones switch themselves on in generateTile and generateDefaultTile, so hiding the
		// template does not affect later Init calls.
		tilePrefab.SetActive(false);
	}

	private void SetLine()
	{
		if (LinesParent != null)
		{
			UnityEngine.Object.DestroyImmediate(LinesParent);
		}
		LinesParent = new GameObject("lineParent");
		LinesParent.transform.parent = tileRoot;
		LinesParent.transform.localScale = new Vector3(1f, 1f, 1f);
		LinesParent.transform.localEulerAngles = Vector3.zero;
		LinesParent.transform.localPosition = Vector3.zero;
		// Lines start hidden; Update toggles them.
		LinesParent.SetActive(false);
		// One horizontal line sits halfway between each pair of adjacent rows, giving yMax - yMin
		// lines as long as the background is wide; vertical lines are rotated 90 degrees, so their
		// x scale takes the background height.
		for (int i = tileGrid.rect.yMin; i < tileGrid.rect.yMax; i++)
		{
			GameObject horizontalLine = new GameObject($"Line_horizontal_{i}", typeof(UITexture));
			horizontalLine.transform.parent = LinesParent.transform;
			horizontalLine.transform.localPosition = new Vector3(tileGrid.rect.center.x * 180f, i * 180f + 90f, -0.1f);
			horizontalLine.transform.localScale = new Vector3(background.transform.localScale.x, 3f, 1f);
			horizontalLine.GetComponent<UITexture>().mainTexture = lineTexture;
		}
		for (int j = tileGrid.rect.xMin; j < tileGrid.rect.xMax; j++)
		{
			GameObject verticalLine = new GameObject($"Line_vertical_{j}", typeof(UITexture));
			verticalLine.transform.parent = LinesParent.transform;
			verticalLine.transform.localPosition = new Vector3(j * 180f + 90f, tileGrid.rect.center.y * 180f, -0.1f);
			verticalLine.transform.localScale = new Vector3(background.transform.localScale.y, 3f, 1f);
			verticalLine.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
			verticalLine.GetComponent<UITexture>().mainTexture = lineTexture;
		}
	}

	private void ClearTile()
	{
		// Starts at index 1, so the first child of tileRoot is kept.
		for (int i = 1; i < tileRoot.transform.childCount; i++)
		{
			UnityEngine.Object.Destroy(tileRoot.transform.GetChild(i).gameObject);
		}
	}

	public EvilWaveMapTile GetTile(int x, int y)
	{
		return tileGrid.GetTile(new Vector2Int(x, y));
	}

	private EvilWaveMapTile generateTile(JsonData tileData)
	{
		// SetParent keeps the world placement, so local scale and rotation are reset here; local
		// position is not set by this method.
		GameObject tileObject = UnityEngine.Object.Instantiate(tilePrefab);
		tileObject.transform.SetParent(tileRoot);
		tileObject.transform.localScale = Vector3.one;
		tileObject.transform.localEulerAngles = Vector3.zero;
		tileObject.SetActive(value: true);
		EvilWaveMapTile tile = tileObject.GetComponent<EvilWaveMapTile>();
		tile.SetData(tileData, this);
		return tile;
	}

	private EvilWaveMapTile generateDefaultTile(Vector2Int pos)
	{
		GameObject tileObject = UnityEngine.Object.Instantiate(tilePrefab);
		tileObject.transform.SetParent(tileRoot);
		tileObject.transform.localScale = Vector3.one;
		tileObject.transform.localEulerAngles = Vector3.zero;
		tileObject.SetActive(value: true);
		EvilWaveMapTile tile = tileObject.GetComponent<EvilWaveMapTile>();
		tile.SetDefault(pos);
		return tile;
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (GameClient.Instance.debug && Input.GetKeyDown(KeyCode.M))
		{
			LinesParent.SetActive(!LinesParent.activeSelf);
		}
	}
}
