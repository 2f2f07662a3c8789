/*
 * Level state carries across frames in a fixed sequence. DelayInit empties the old tiles and the
 * exit and item lists, then QueueExit adds exits. After a one-frame wait, Update calls generate,
 * which gives each exit queued so far its own dry cell. Exits and items are each held as parallel
 * lists matched by index. Every draw from the level's PseudoRandom comes in a fixed order, so one
 * seed with the same queued exits and addItem calls gives the same map and placements; addItem
 * needs the map to exist.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One generated level: a grid of wall, floor and water cells with its exits and items, shown as
/// one LevelTile per cell. DelayInit starts a new level; Update then generates the map from the
/// level's seed and draws the tiles one row a frame.
/// </summary>
public class Level : MonoBehaviour
{
	/// <summary>
	/// Water depth is pool noise minus this, so noise at or below it leaves a floor cell dry.
	/// </summary>
	public static int WATER_LAYERS = 4;

	public enum exitDirection {up, down, edge, door};
	public enum LevelStyle {vault, cave};
	public enum MapAlgo {roomsAndCorridors, caverns};

	/// <summary>
	/// A default value, with a null target, is what getExitAt gives for a cell without an exit, so
	/// callers test target.
	/// </summary>
	public struct levelExit
	{
		public exitDirection direction;
		public Color color;
		public bool hidden;
		public string target;

		public levelExit(exitDirection _direction, Color _color, bool _hidden, string _target)
		{
			direction = _direction;
			color = _color;
			hidden = _hidden;
			target = _target;
		}
	}

	/// <summary>
	/// styles and algos must each hold at least one entry before generation, since generate picks
	/// from them by modulo their Count.
	/// </summary>
	public struct levelParamSet
	{
		public string name;
		public int width;
		public int height;
		public List<LevelStyle> styles;
		public List<MapAlgo> algos;
		public ulong seed;
		public bool seeded;

		public levelParamSet(string _name, int _width, int _height)
		{
			name = _name;
			width = _width;
			height = _height;
			styles = new List<LevelStyle>();
			algos = new List<MapAlgo>();
			seed = 0;
			seeded = false;
		}
	}

	// The outer ring is rock that is never dug, so TileDist never reads past the grid.
	const byte ROCK = 0, WALL = 1, FLOOR = 2;

	private GameController gc;
	private levelParamSet p;
	private PseudoRandom pr;
	private LevelStyle style;
	/// <summary>
	/// Holds ROCK, WALL or FLOOR per cell; null from DelayInit until generate runs.
	/// </summary>
	private byte[,] map;
	private int[,] water;
	private GameObject[,] tiles;
	private bool initializing = false;
	private bool waited;
	private int rowsDrawn;

	/// <summary>
	/// These three lists match by index; exitRows and exitCols only fill in generate, one entry per
	/// exit queued by then.
	/// </summary>
	private List<levelExit> exits = new List<levelExit>();
	private List<int> exitRows = new List<int>();
	private List<int> exitCols = new List<int>();

	/// <summary>
	/// Four lists kept in step by index; pickUpItemByID removes the same index from each.
	/// </summary>
	private List<VoxelItem> items = new List<VoxelItem>();
	private List<int> itemRows = new List<int>();
	private List<int> itemCols = new List<int>();
	private List<GameObject> itemTiles = new List<GameObject>();

	public void setGC(GameController _gc)
	{
		gc = _gc;
	}

	/// <summary>
	/// Exits are cleared here, so a new level's exits must be queued after this call and before the
	/// map is generated.
	/// </summary>
	public void DelayInit(levelParamSet _p)
	{
		if(tiles != null)
		{
			foreach(GameObject tile in tiles)
			{
				Destroy(tile);
			}
		}
		foreach(GameObject tile in itemTiles)
		{
			Destroy(tile);
		}
		exits.Clear();
		exitRows.Clear();
		exitCols.Clear();
		items.Clear();
		itemRows.Clear();
		itemCols.Clear();
		itemTiles.Clear();

		p = _p;
		map = null;
		water = null;
		tiles = null;
		initializing = true;
		waited = false;
		rowsDrawn = 0;
	}

	public void QueueExit(levelExit e)
	{
		exits.Add(e);
	}

	public int getCols() { return p.width; }

	public int getRows() { return p.height; }

	public bool isInitializing() { return initializing; }

	// 0 until the map is generated, then the share of tile rows drawn, from 1 to 100.
	public int percentInitialized()
	{
		if(map == null)
		{
			return 0;
		}
		// With 30 rows: no rows drawn gives 1, not 0, so a generated map reads as started; 15 rows
		// give 50 and 30 rows give 100.
		return Mathf.Max(1, 100*rowsDrawn/getRows());
	}

	void Update()
	{
		if(!initializing)
		{
			return;
		}
		if(map == null)
		{
			// One frame passes first, so the loading box can say the map is being generated.
			if(waited)
			{
				generate();
			}
			// First call only sets waited; the second generates and returns; drawing starts on the
			// third.
			waited = true;
			return;
		}
		// One tile row a frame, 16 by 16 pixels per tile.
		for(int col = 0; col < getCols(); col++)
		{
			LevelTile tile = tiles[rowsDrawn,col].GetComponent<LevelTile>();
			for(int j = 0; j < 16; j++)
			{
				for(int i = 0; i < 16; i++)
				{
					tile.setColor(j, i, cellColor(rowsDrawn, col, j, i));
				}
			}
		}
		rowsDrawn++;
		// Clears after the last row, which stops Update from doing any more work.
		initializing = rowsDrawn < getRows();
	}

	void generate()
	{
		int rows = getRows();
		int cols = getCols();
		// A fresh generator from the seed, drawn in a set order: style, algorithm, room sizes or
		// cave noise seed, pool noise seed, then exit cells; changing that order changes every map
		// for a seed.
		pr = new PseudoRandom();
		pr.Init(p.seed);
		style = p.styles[(int)(pr.rand() % p.styles.Count)];
		MapAlgo algo = p.algos[(int)(pr.rand() % p.algos.Count)];

		map = new byte[rows,cols];
		water = new int[rows,cols];
		for(int row = 0; row < rows; row++)
		{
			for(int col = 0; col < cols; col++)
			{
				// Only WALL is in joinRegions' diggable set, so the rock ring stays shut.
				map[row,col] = (row == 0 || col == 0 || row == rows-1 || col == cols-1) ? ROCK : WALL;
			}
		}

		if(algo == MapAlgo.roomsAndCorridors)
		{
			// Rooms of 2 to 8 cells a side, no more than half the inside of the map.
			int maxHeight = Mathf.Min((rows-2)/2, 8);
			int maxWidth = Mathf.Min((cols-2)/2, 8);
			// Room count grows with area: a 30 by 40 map gets 1 + 1200/40 = 31 rooms, which may
			// overlap.
			for(int n = 0; n < 1 + rows*cols/40; n++)
			{
				// rand modulo maxHeight-1 gives 0 to maxHeight-2, so h runs from 2 to maxHeight;
				// maxHeight must be at least 2, so at least 6 rows and columns.
				int h = 2 + (int)(pr.rand() % (uint)(maxHeight - 1));
				int w = 2 + (int)(pr.rand() % (uint)(maxWidth - 1));
				// top reaches at most rows-1-h, so the room's last row is rows-2, inside the ring.
				int top = 1 + (int)(pr.rand() % (uint)(rows-1-h));
				int left = 1 + (int)(pr.rand() % (uint)(cols-1-w));
				for(int row = top; row < top+h; row++)
				{
					for(int col = left; col < left+w; col++)
					{
						map[row,col] = FLOOR;
					}
				}
			}
		}
		else
		{
			PseudoPerlin cave = new PseudoPerlin();
			cave.Init(pr.rand(), cols, rows, 4);
			// Loops skip the border so the ring stays rock.
			for(int row = 1; row < rows-1; row++)
			{
				for(int col = 1; col < cols-1; col++)
				{
					if(cave.isAboveThreshold(row, col, 1))
					{
						map[row,col] = FLOOR;
					}
				}
			}
		}
		// Runs before water and exits, so every floor cell they use lies in one region.
		joinRegions();

		PseudoPerlin pools = new PseudoPerlin();
		pools.Init(pr.rand(), cols, rows, 2*WATER_LAYERS);
		for(int row = 0; row < rows; row++)
		{
			for(int col = 0; col < cols; col++)
			{
				if(map[row,col] == FLOOR)
				{
					// Only floor gets water: noise 6 gives depth 2, noise 3 gives 0.
					water[row,col] = Mathf.Max(0, pools.getValue(row, col) - WATER_LAYERS);
				}
			}
		}

		// One cell per queued exit in queue order, so exitRows[i] belongs to exits[i];
		// randomDryCell skips cells taken earlier in this loop.
		for(int i = 0; i < exits.Count; i++)
		{
			int cell = randomDryCell();
			// With 40 columns, cell 85 is row 2, column 5.
			exitRows.Add(cell / cols);
			exitCols.Add(cell % cols);
		}

		tiles = new GameObject[rows,cols];
		for(int row = 0; row < rows; row++)
		{
			for(int col = 0; col < cols; col++)
			{
				GameObject tile = new GameObject("Tile " + row + "," + col);
				tile.transform.parent = transform;
				// 16 units per cell, rows going up in y, matching how the host rounds a position
				// to a cell.
				tile.transform.localPosition = new Vector3(16*col, 16*row, 0);
				tile.AddComponent<LevelTile>().Init();
				tiles[row,col] = tile;
			}
		}
	}

	// Joins every floor region to the first: where TileDist finds no way from a region to the
	// first floor cell, the A* path between them is dug through the walls.
	void joinRegions()
	{
		int rows = getRows();
		int cols = getCols();
		// Regions are tested through FLOOR only, but paths may dig through WALL; ROCK is in
		// neither set.
		HashSet<byte> floor = new HashSet<byte>();
		floor.Add(FLOOR);
		HashSet<byte> diggable = new HashSet<byte>(floor);
		diggable.Add(WALL);
		bool[,] joined = new bool[rows,cols];
		int firstRow = -1;
		int firstCol = -1;
		for(int row = 0; row < rows; row++)
		{
			for(int col = 0; col < cols; col++)
			{
				if(map[row,col] != FLOOR || joined[row,col])
				{
					continue;
				}
				// The first floor cell in scan order is the anchor every other region is joined
				// to.
				if(firstRow < 0)
				{
					firstRow = row;
					firstCol = col;
				}
				TileDist reached = TileDist.connected(row, col, firstRow, firstCol, map, floor);
				if(reached.row != firstRow || reached.col != firstCol)
				{
					foreach(Vector2 cell in TileDist.AStar(row, col, firstRow, firstCol, map, diggable))
					{
						map[(int)cell.x,(int)cell.y] = FLOOR;
					}
				}
				// Flood-fills the region, now including any dug path, so its other cells are not
				// tested again.
				markJoined(row, col, joined);
			}
		}
		if(firstRow < 0)
		{
			// A map with no floor gets its centre cell, so there is always at least one floor
			// cell.
			map[rows/2,cols/2] = FLOOR;
		}
	}

	void markJoined(int row, int col, bool[,] joined)
	{
		Stack<int> todo = new Stack<int>();
		// Cells are row*cols + col; neighbours are ±cols and ±1. Ring cells are never FLOOR, so
		// they are popped but never expanded, and no index leaves the grid or wraps a row.
		todo.Push(row*getCols() + col);
		while(todo.Count > 0)
		{
			int cell = todo.Pop();
			int r = cell / getCols();
			int c = cell % getCols();
			if(map[r,c] != FLOOR || joined[r,c])
			{
				continue;
			}
			joined[r,c] = true;
			todo.Push(cell - getCols());
			todo.Push(cell + getCols());
			todo.Push(cell - 1);
			todo.Push(cell + 1);
		}
	}

	// A dry floor cell with no exit, as row*cols + col, picked with the level's own random numbers.
	int randomDryCell()
	{
		List<int> cells = new List<int>();
		for(int row = 0; row < getRows(); row++)
		{
			for(int col = 0; col < getCols(); col++)
			{
				if(map[row,col] == FLOOR && water[row,col] == 0 && exitIndex(row, col) < 0)
				{
					cells.Add(row*getCols() + col);
				}
			}
		}
		// Needs at least one candidate; each call draws from pr, so calls must come in the same
		// order for a seed to repeat.
		return cells[(int)(pr.rand() % (uint)cells.Count)];
	}

	// Pixel j,i (row, column) of the tile at row,col.
	Color cellColor(int row, int col, int j, int i)
	{
		int e = exitIndex(row, col);
		// Hidden exits are drawn as the ground beneath them.
		if(e >= 0 && !exits[e].hidden)
		{
			bool mark;
			if(exits[e].direction == exitDirection.up)
			{
				// A triangle over pixel rows 3 to 12 whose half-width about 7.5 grows by half a
				// pixel per row: row 4 marks columns 7 and 8. The down mark mirrors it; other
				// exits get a square outline from 3 to 12.
				mark = j >= 3 && j <= 12 && Mathf.Abs(i - 7.5f) <= (j - 3)/2f;
			} else if(exits[e].direction == exitDirection.down)
			{
				mark = j >= 3 && j <= 12 && Mathf.Abs(i - 7.5f) <= (12 - j)/2f;
			} else
			{
				mark = (i == 3 || i == 12) && j >= 3 && j <= 12 || (j == 3 || j == 12) && i >= 3 && i <= 12;
			}
			if(mark)
			{
				return exits[e].color;
			}
		}
		// Vault seams fall every eighth pixel row, with column seams shifted by 4 in alternate
		// bands, as in brickwork; cave seams are a scattered pattern, e.g. pixel 0,0 of cell 0,0
		// gives 0 and is a seam.
		bool seam = style == LevelStyle.vault ? (j % 8 == 7 || (i + 4*(j/8)) % 8 == 7) : (i*7 + j*13 + row*5 + col*3) % 11 == 0;
		if(map[row,col] != FLOOR)
		{
			if(style == LevelStyle.vault)
			{
				return seam ? new Color(0.3f, 0.3f, 0.35f) : new Color(0.45f, 0.45f, 0.5f);
			}
			return seam ? new Color(0.3f, 0.22f, 0.15f) : new Color(0.4f, 0.3f, 0.2f);
		}
		if(water[row,col] > 0)
		{
			// Deeper is darker: depth 1 scales by 0.85, depth 4 by 0.4.
			float k = 1f - 0.15f*water[row,col];
			return new Color(0.15f*k, 0.35f*k, 0.9f*k);
		}
		if(style == LevelStyle.vault)
		{
			return (i == 0 || j == 0) ? new Color(0.55f, 0.53f, 0.47f) : new Color(0.7f, 0.68f, 0.6f);
		}
		return seam ? new Color(0.5f, 0.42f, 0.3f) : new Color(0.6f, 0.5f, 0.35f);
	}

	int exitIndex(int row, int col)
	{
		for(int i = 0; i < exitRows.Count; i++)
		{
			if(exitRows[i] == row && exitCols[i] == col)
			{
				return i;
			}
		}
		return -1;
	}

	public int getNumExits() { return exits.Count; }

	public int getExitRow(int i) { return exitRows[i]; }

	public int getExitCol(int i) { return exitCols[i]; }

	// The cell of the first exit leading to target, or -1 when none does.
	public int getExitRow(string target)
	{
		int i = exits.FindIndex(e => e.target == target);
		return i < 0 ? -1 : exitRows[i];
	}

	public int getExitCol(string target)
	{
		int i = exits.FindIndex(e => e.target == target);
		return i < 0 ? -1 : exitCols[i];
	}

	public levelExit getExitAt(int row, int col)
	{
		int e = exitIndex(row, col);
		// A cell without an exit gets the default exit, with a null target.
		return e < 0 ? new levelExit() : exits[e];
	}

	public void addItem(VoxelItem v)
	{
		// Needs a generated map; only exit cells are excluded, so two items may share a cell.
		int cell = randomDryCell();
		addItem(v, cell / getCols(), cell % getCols());
	}

	public void addItem(VoxelItem v, int row, int col)
	{
		GameObject tile = TileUtils.NewTile(16, 16, transform, true, v.getColor());
		tile.name = "Item " + v.getSeed();
		tile.renderer.material.mainTexture = v.getFrameTexture(0);
		// z of -1 sits nearer the camera than the ground tiles at 0.
		tile.transform.localPosition = new Vector3(16*col, 16*row, -1);
		items.Add(v);
		itemRows.Add(row);
		itemCols.Add(col);
		itemTiles.Add(tile);
	}

	public int getNumItems() { return items.Count; }

	public int getItemRowByID(int i) { return itemRows[i]; }

	public int getItemColByID(int i) { return itemCols[i]; }

	public VoxelItem pickUpItemByID(int i)
	{
		VoxelItem v = items[i];
		Destroy(itemTiles[i]);
		// Later items shift down one index, so after a removal index i names the next item.
		items.RemoveAt(i);
		itemRows.RemoveAt(i);
		itemCols.RemoveAt(i);
		itemTiles.RemoveAt(i);
		return v;
	}

	// -1 outside the map and while there is none.
	public int getWaterDepth(int row, int col)
	{
		// Bounds are checked here so getTraversible can be asked about any cell.
		if(map == null || row < 0 || col < 0 || row >= getRows() || col >= getCols())
		{
			return -1;
		}
		return water[row,col];
	}

	public bool getTraversible(int row, int col, int mobility)
	{
		// Depth must be below mobility: 1 allows only dry floor, WATER_LAYERS + 1 allows any depth
		// up to WATER_LAYERS.
		return getWaterDepth(row, col) >= 0 && map[row,col] == FLOOR && water[row,col] < mobility;
	}
}
