/*
 * Builds and runs an 8-by-4 tile maze. Init reads the map from JSON into wall and item arrays,
 * then builds bricks, covers and walls. Once all three groups exist, it places the player and
 * reveals the cells around it. Item codes are kept positive while a cell is hidden and are negated
 * once CreateItem reveals it; clicks, pathfinding and stepping all rely on that sign. A click or
 * stick move picks a target, FindPath runs an A* search that fills a stack of cells, and Step and
 * OnStepArrive walk that stack one tweened cell at a time, running battles and floor changes
 * through the parent window.
 */
using System;
using System.Collections.Generic;
using LitJson;

using UnityEngine;

public class Maze : MonoBehaviour
{
	public UIGrid m_pobjBricks;
	public UIGrid m_pobjWallHorzs;
	public UIGrid m_pobjWallVerts;
	public Transform m_pobjItems;
	/// <summary>
	/// Indexed [x, y], with x the column 0..7 and y the row 0..3, like the other 8-by-4 arrays.
	/// </summary>
	private GameObject[,] m_szBricks = new GameObject[8, 4];
	private MazeItem[,] m_szobjItems = new MazeItem[8, 4];
	/// <summary>
	/// Horizontal-wall slot [x, y] separates cells (x, y) and (x+1, y); GetPass and Enter both read
	/// it that way.
	/// </summary>
	private GameObject[,] m_szWallHorzs = new GameObject[7, 4];
	/// <summary>
	/// Vertical-wall slot [x, y] separates cells (x, y) and (x, y+1).
	/// </summary>
	private GameObject[,] m_szWallVerts = new GameObject[8, 3];
	/// <summary>
	/// Item code per cell: 1 empty, 2 treasure, 3 chess piece, 4 downstairs, 5 upstairs, 100 the
	/// two fixed corners. The code is positive while the cell is hidden and negative once it is
	/// revealed.
	/// </summary>
	private int[,] m_szn32Items = new int[8, 4];
	private bool[,] m_szbWallHorzs = new bool[7, 4];
	private bool[,] m_szbWallVerts = new bool[8, 3];
	private GameObject m_pobjBrickPrefab;
	private GameObject m_pobjCoverPrefab;
	private GameObject m_pobjStairsPrefab;
	private GameObject m_pobjChessPiecePrefab;
	private GameObject m_pobjTreasurePrefab;
	private MazeItem m_pobjPlayer;

    protected virtual string heroPrefab
    {
        get
        {
            if (GameClient.Instance.ConsoleMode)
                return "Console/GUI/HD_Maze/MazeHero_HD";

            return "GUI/Maze/Prefabs/Item_chesspiece";
        }
    }

	/// <summary>
	/// Read from IsFinish and set after winning on the upstairs cell; decides whether upstairs
	/// still needs a battle and whether the whole map is shown at once.
	/// </summary>
	private bool m_bFinished;
	/// <summary>
	/// Grid cell that doubles as an A* node: f is the estimated total cost, g the steps from the
	/// start, and prev the node it was reached from. Equality and hashing use only x and y, so a
	/// new instance finds the stored node with the same coordinates in the open and closed
	/// dictionaries.
	/// </summary>
	public class Position
	{
		public Position prev;
		public int x;
		public int y;
		public int f;
		public int g;
		public Position(int _x, int _y)
		{
			x = _x;
			y = _y;
		}
		/// <summary>
		/// Copies only the coordinates; prev stays null and f and g stay zero.
		/// </summary>
		public Position(Position oth)
		{
			x = oth.x;
			y = oth.y;
		}
		public static bool operator ==(Position a, Position b)
		{
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
			{
				return ReferenceEquals(a, b);
			}
			return a.x == b.x && a.y == b.y;
		}
		public static bool operator !=(Position a, Position b)
		{
			return !(a == b);
		}
		public override bool Equals(object oth)
		{
			if (oth.GetType () != this.GetType ())
				return false;
			return (Maze.Position)oth == this;
		}
		/// <summary>
		/// Unique for every cell of the board; for example, (3, 2) gives 30002.
		/// </summary>
		public override int GetHashCode()
		{
			return x * 10000 + y;
		}
		/// <summary>
		/// Manhattan distance, used as the A* heuristic; it never overestimates on this
		/// four-neighbour grid, where each step costs 1.
		/// </summary>
		public int Distance(Position pos)
		{
			return Mathf.Abs(x - pos.x) + Mathf.Abs(y - pos.y);
		}
	}
	private Position m_posCurrent;
	/// <summary>
	/// Remaining route with the next cell on top; GeneratePath fills it, OnStepArrive pops it and
	/// Stop clears it.
	/// </summary>
	private Stack<Position> m_stackPath;
	/// <summary>
	/// Set by Move and cleared by Stop; OnClick ignores input while it is set.
	/// </summary>
	private bool m_bMoving;
	private bool m_bInited;
	/// <summary>
	/// Counts the three build stages of Init; OnInitFinish completes setup when it reaches zero.
	/// </summary>
	private int m_nInitCounter;
	/// <summary>
	/// Open set keyed by coordinates. Each key maps to the exact instance held in m_sortOpen, so
	/// that instance can be removed from the sorted list.
	/// </summary>
	private Dictionary<Position, Position> m_dictOpen;
	private SortList<Position> m_sortOpen;
	private Dictionary<Position, int> m_dictClose;
	public MazeShow ParentWindow
	{
		get;
		protected set;
	}

	/// <summary>
	/// Orders open nodes by lowest f, then by highest g so deeper nodes win ties, then by x and y
	/// so two different cells never compare as equal. For example, f=4, g=3 sorts before f=4, g=1.
	/// </summary>
	private class PositionComparer : IComparer<Position>
	{
		public int Compare(Position a, Position b)
		{
			if (a.f != b.f)
				return a.f - b.f;

			if (a.g - b.g != 0)
				return b.g - a.g;

			if (a.x != b.x)
				return a.x - b.x;
			return a.y - b.y;
		}
	}

	/// <summary>
	/// Adds the brick grid container's own offset to the brick's local position; items and the
	/// player use the result as their local position.
	/// </summary>
	private Vector3 GetPosition(Position pos)
	{
		return m_szBricks[pos.x, pos.y].transform.localPosition + m_pobjBricks.transform.localPosition;
	}

	/// <summary>
	/// Expects data["Map"] to hold IsFinish, WallRows (index x + y*7), WallCols (index y + x*3) and
	/// Items (index x + y*8). The up flag picks whether the player starts on the downstairs (4) or
	/// upstairs (5) cell. A repeat call rebuilds bricks and walls but keeps the player object.
	/// </summary>
	public void Init(MazeShow pMazeShow, JsonData data, bool up)
	{
		// Blocks clicks until OnInitFinish runs for the third time.
		m_bInited = false;
		m_nInitCounter = 0;
		ParentWindow = pMazeShow;
		if (m_stackPath == null)
		{
			m_stackPath = new Stack<Position>();
		}
		m_dictOpen = new Dictionary<Position, Position>();
		m_sortOpen = new SortList<Position>(new PositionComparer());
		m_dictClose = new Dictionary<Position, int>();
		m_bFinished = data["Map"]["IsFinish"].Equals(true);
		for (int i = 0; i < 7; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				// For example, the wall right of cell (2, 1) is WallRows[2 + 1*7], which is
				// WallRows[9].
				m_szbWallHorzs[i, j] = data["Map"]["WallRows"][i + j * 7].Equals(1);
			}
		}
		for (int i = 0; i < 8; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				// For example, the wall below cell (2, 1) is WallCols[1 + 2*3], which is
				// WallCols[7].
				m_szbWallVerts[i, j] = data["Map"]["WallCols"][j + i * 3].Equals(1);
			}
		}
		// One count per build stage: bricks, horizontal walls, vertical walls.
		m_nInitCounter = 3;
		m_pobjBrickPrefab = ResourceSystem.Load<GameObject>("GUI/Maze/Prefabs/Brick");
		m_pobjCoverPrefab = ResourceSystem.Load<GameObject>("GUI/Maze/Prefabs/Item_cover");
		m_pobjStairsPrefab = ResourceSystem.Load<GameObject>("GUI/Maze/Prefabs/Item_stairs");
		m_pobjChessPiecePrefab = ResourceSystem.Load<GameObject>("GUI/Maze/Prefabs/Item_chesspiece");
		m_pobjTreasurePrefab = ResourceSystem.Load<GameObject>("GUI/Maze/Prefabs/Item_icon");

		// Unity's Destroy only takes effect at the end of the frame, so old bricks are unparented
		// first to keep them out of the grid's layout.
		m_pobjBricks.transform.DetachChildren();
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 8; j++)
			{
				if (m_szBricks[j, i] != null)
				{
					UnityEngine.Object.Destroy(m_szBricks[j, i]);
				}
				m_szBricks[j, i] = UnityEngine.Object.Instantiate(m_pobjBrickPrefab);
				m_szBricks[j, i].transform.parent = m_pobjBricks.transform;
				m_szBricks[j, i].transform.localPosition = Vector3.zero;
				m_szBricks[j, i].transform.localScale = Vector3.one;
				m_szBricks[j, i].name = "brick_" + i + j;
				m_pobjBricks.Reposition();
				MazeBrick brick = m_szBricks[j, i].GetComponent<MazeBrick>();
				Position pos = new Position(j, i);
				brick.Init(this, pos);
				UISprite spr = m_szBricks[j, i].GetComponentInChildren<UISprite>();
				// Picks a random floor tile from 1 to 7, because the integer Random.Range excludes
				// its upper bound.
				spr.spriteName = "floor_" + UnityEngine.Random.Range(1, 8);
				spr.depth = 0;
				m_szn32Items[j, i] = int.Parse(data["Map"]["Items"][j + i * 8].ToString());
				// The start corner (0, 0) and the far corner (7, 3) always get code 100, whatever
				// the map says.
				if ((j == 0 && i == 0) || (j == 7 && i == 3))
				{
					m_szn32Items[j, i] = 100;
				}

				// The arrival cell holds the player and gets no cover. Since && binds tighter than
				// ||, this reads (up and 4) or (not up and 5).
				if (up && m_szn32Items[j, i] == 4 ||!up&& m_szn32Items[j, i] == 5)
				{
					m_posCurrent = pos;
				}
                else if (!m_bFinished || !ParentWindow.AllTreasureGot || !ParentWindow.AllMobSlain)
                {
                    if (m_szobjItems[j, i] != null)
                    {
                        UnityEngine.Object.Destroy(m_szobjItems[j, i].gameObject);
                    }

                    // Until the floor is finished with all treasure and mobs taken, every other
                    // cell gets a cover and stays hidden until Enter reveals it.
                    m_szobjItems[j,i]= UnityEngine.Object.Instantiate(m_pobjCoverPrefab).GetComponent<MazeItem>();
                    m_szobjItems[j, i].transform.parent = m_szBricks[j, i].transform;
                    m_szobjItems[j, i].transform.localPosition = Vector3.zero;
                    m_szobjItems[j, i].transform.localScale = Vector3.one;
                }
				else
				{
					// On a fully cleared floor everything is shown at once, and stairs leading off
					// the first or last floor become empty cells.
					if ((m_szn32Items[j, i] == 4&&ParentWindow.Floor==1)||(m_szn32Items[j,i]==5&&ParentWindow.Floor==ParentWindow.FloorMax))
					{
						m_szn32Items[j, i] = 1;
					}
					CreateItem(pos);
				}
			}
		}
		m_pobjBricks.Reposition();

		OnInitFinish();

		m_pobjWallHorzs.transform.DetachChildren();
		var pWallHorzPrefab = ResourceSystem.Load("GUI/Maze/Prefabs/Wall_horz");
		for (int i = 0; i < 7; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				if (m_szWallHorzs[i, j] != null)
				{
					UnityEngine.Object.Destroy(m_szWallHorzs[i, j]);	
				}
				m_szWallHorzs[i, j] = UnityEngine.Object.Instantiate(pWallHorzPrefab) as GameObject;
				m_szWallHorzs[i, j].transform.parent = m_pobjWallHorzs.transform;
				m_szWallHorzs[i, j].transform.localPosition = Vector3.zero;
				m_szWallHorzs[i, j].transform.localScale = Vector3.one;
				m_szWallHorzs[i, j].name = "wall_" + j + i;
				var sp = m_szWallHorzs[i, j].GetComponentInChildren<UISprite>();
				// Each row gets a band of 5 depths: horizontal wall y*5, item +1, swords +2,
				// player +3, vertical wall +4. For example, row 2 uses 10 to 14.
				sp.depth = j * 5;
                // Walls start hidden unless the floor is fully cleared and the wall exists; Enter
                // shows each one when the player comes next to it.
                if (!m_bFinished || !ParentWindow.AllTreasureGot || !ParentWindow.AllMobSlain || !m_szbWallHorzs[i, j])
					sp.gameObject.SetActive(false);
			}
		}
		m_pobjWallHorzs.Reposition();

		OnInitFinish();

		m_pobjWallVerts.transform.DetachChildren();
		var pWallVertPrefab = ResourceSystem.Load("GUI/Maze/Prefabs/Wall_vert");
		for (int i = 0; i < 8; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				if (m_szWallVerts[i, j] != null)
				{
					UnityEngine.Object.Destroy(m_szWallVerts[i, j]);	
				}
				m_szWallVerts[i, j] = UnityEngine.Object.Instantiate(pWallVertPrefab) as GameObject;
				m_szWallVerts[i, j].transform.parent = m_pobjWallVerts.transform;
				m_szWallVerts[i, j].transform.localPosition = Vector3.zero;
				m_szWallVerts[i, j].transform.localScale = Vector3.one;
				m_szWallVerts[i, j].name = "wall_" + i + j;
				var sp = m_szWallVerts[i, j].GetComponentInChildren<UISprite>();
				sp.depth = j * 5 + 4;
                if (!m_bFinished || !ParentWindow.AllTreasureGot || !ParentWindow.AllMobSlain || !m_szbWallVerts[i,j])
					sp.gameObject.SetActive(false);
			}
		}
		m_pobjWallVerts.Reposition();

		// Third completion: the counter reaches zero, so the player is placed and Enter runs,
		// which needs both wall arrays filled.
		OnInitFinish();
	}

	/// <summary>
	/// Runs the final setup once per Init, after the last stage. The player object is created on
	/// the first Init only and reused afterwards.
	/// </summary>
	private void OnInitFinish()
	{
		if (m_bInited)
			return;

		m_nInitCounter--;
		if (m_nInitCounter <= 0)
		{
			m_bInited = true;
			if (m_pobjPlayer == null)
			{
				GameObject pPlayer = UnityEngine.Object.Instantiate (ResourceSystem.Load(heroPrefab)) as GameObject;
				pPlayer.transform.parent = transform;
				pPlayer.transform.localScale = Vector3.one;
				pPlayer.name = "MazePlayer";
				m_pobjPlayer = pPlayer.GetComponent<MazeItem>();
				// Type 0 gives the player piece its sprite and the top depth within its row.
				m_pobjPlayer.Init(0, m_bFinished, false);
			}
			Enter(m_posCurrent);
		}
	}

	/// <summary>
	/// Reveals one cell. A negative code means the cell is already revealed, so repeat calls return
	/// early. Otherwise it replaces any cover with the object for the code and then negates the
	/// code, e.g. 3 becomes -3.
	/// </summary>
	private void CreateItem(Position tpos)
	{
		if (m_szn32Items[tpos.x, tpos.y] < 0)
		{
			return;
		}
		if (m_szobjItems[tpos.x, tpos.y] != null)
		{
			UnityEngine.Object.Destroy(m_szobjItems[tpos.x, tpos.y].gameObject);			
		}
		switch (m_szn32Items[tpos.x, tpos.y])
		{
		case 1:
			m_szobjItems[tpos.x, tpos.y] = null;
			break;
		case 2:
			m_szobjItems[tpos.x, tpos.y] = UnityEngine.Object.Instantiate(m_pobjTreasurePrefab).GetComponent<MazeItem>();
			break;
		case 3:
			m_szobjItems[tpos.x, tpos.y] = UnityEngine.Object.Instantiate(m_pobjChessPiecePrefab).GetComponent<MazeItem>();
			break;
		case 4:
        case 5:
            m_szobjItems[tpos.x, tpos.y] = UnityEngine.Object.Instantiate(m_pobjStairsPrefab).GetComponent<MazeItem>();
            if (m_szn32Items[tpos.x, tpos.y] == 5)
            {
                // Revealing an upstairs cell notifies the guide system.
                Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.MazeStairsExplore);
            }
            break;
        case 100:
            m_szobjItems[tpos.x, tpos.y] = UnityEngine.Object.Instantiate(m_pobjChessPiecePrefab).GetComponent<MazeItem>();
			break;
		}
		if (m_szobjItems[tpos.x, tpos.y] != null)
		{
			m_szobjItems[tpos.x, tpos.y].transform.parent = m_pobjItems;
			m_szobjItems[tpos.x, tpos.y].transform.localPosition = GetPosition(tpos);
			m_szobjItems[tpos.x, tpos.y].transform.localScale = Vector3.one;
			// The last argument tells MazeItem whether the cell is in the left column, which
			// decides how stair sprites are flipped.
			m_szobjItems[tpos.x, tpos.y].Init(m_szn32Items[tpos.x, tpos.y], m_bFinished, tpos.x==0);
			m_szobjItems[tpos.x, tpos.y].SetDepth(tpos.y);
		}
		m_szn32Items[tpos.x, tpos.y] = -m_szn32Items[tpos.x, tpos.y];
	}

	/// <summary>
	/// Moves the player onto opos and reveals each neighbour that no wall cuts off. Where a wall
	/// stands between, the wall is shown instead and the cell beyond stays hidden.
	/// </summary>
	private void Enter(Position opos)
	{
		// Unity's bool conversion is false once this component is destroyed, so late callbacks do
		// nothing.
		if (!this)
			return;

		m_posCurrent = opos;
		m_pobjPlayer.transform.localPosition = GetPosition(opos);
		m_pobjPlayer.SetDepth(opos.y);
		int nX1 = opos.x;
		int nY1 = opos.y;
		foreach (Position oth in Neighbor(opos))
		{
			// The lower of the two coordinates indexes the wall between the cells, matching
			// GetPass.
			int nX2 = Mathf.Min(oth.x, nX1);
			int nY2 = Mathf.Min(oth.y, nY1);
			if (nX1 != oth.x && m_szbWallHorzs[nX2, nY2])
			{
				m_szWallHorzs[nX2, nY2].SendMessage("Show", true);
			}else if (nY1 != oth.y && m_szbWallVerts[nX2, nY2])
			{
				m_szWallVerts[nX2, nY2].SendMessage("Show", true);
			}else
			{
				CreateItem(oth);
			}
		}
	}

	/// <summary>
	/// Returns the left, right, up and down neighbours on the board as new instances; a corner cell
	/// gets two and an edge cell three.
	/// </summary>
	private List<Position> Neighbor(Position pos)
	{
		List<Position> vec = new List<Position>();
		if (pos.x - 1 >= 0)
		{
			vec.Add(new Position(pos.x - 1, pos.y));
		}
		if (pos.x + 1 < 8)
		{
			vec.Add(new Position(pos.x + 1, pos.y));
		}
		if (pos.y - 1 >= 0)
		{
			vec.Add(new Position(pos.x, pos.y - 1));
		}
		if (pos.y + 1 < 4)
		{
			vec.Add(new Position(pos.x, pos.y + 1));
		}
		return vec;
	}

	/// <summary>
	/// Accepts only a revealed cell that is not a code-100 corner, and only when setup is done and
	/// no walk is running.
	/// </summary>
	public void OnClick(Position pos)
	{
		if (!m_bInited)
		{
			return;
		}
		if (!IsValid(pos))
		{
			return;
		}
		if (m_bMoving)
		{
			return;
		}
		if (m_szn32Items[pos.x, pos.y] > 0)
		{
			return;
		}
        if (m_szn32Items[pos.x, pos.y] == -100)
            return;

		if (FindPath(pos))
		{
			Move();
		}
	}

	private bool IsValid(Position pos)
	{
		if (pos.x < 0 || pos.x >= 8)
		{
			return false;
		}
		if (pos.y < 0 || pos.y >= 4)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns true only for two on-board cells one step apart in a row or column with no wall
	/// between; diagonal or distant pairs give false. For example, (3, 1) to (4, 1) checks
	/// m_szbWallHorzs[3, 1].
	/// </summary>
	public bool GetPass(Position from, Position to)
	{
		if (!IsValid(from) || !IsValid(to))
		{
			return false;
		}
		if (from.x == to.x)
		{
			if (Mathf.Abs(from.y - to.y) != 1)
			{
				return false;
			}
			int n32yMin = Mathf.Min(from.y, to.y);
			if (m_szbWallVerts[from.x, n32yMin])
			{
				return false;
			}
			return true;
		}
		else if (from.y == to.y)
		{
			if (Mathf.Abs(from.x - to.x) != 1)
			{
				return false;
			}
			int n32xMin = Mathf.Min(from.x, to.x);
			if (m_szbWallHorzs[n32xMin, from.y])
			{
				return false;
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// A* search from m_posCurrent to dest with unit step cost; it returns false if the open set
	/// empties first. Nodes are the fresh instances from Neighbor, linked back through prev, and
	/// GeneratePath turns that chain into m_stackPath.
	/// </summary>
	private bool FindPath(Position dest)
	{
		m_sortOpen.Clear();
		m_dictOpen.Clear();
		m_dictClose.Clear();
		// The start node is the stored current position, reused across searches, so its costs are
		// reset here.
		m_posCurrent.g = 0;
		m_posCurrent.f = m_posCurrent.Distance(dest) + m_posCurrent.g;
		m_sortOpen.Add(m_posCurrent);
		m_dictOpen.Add(m_posCurrent, m_posCurrent);
		while (m_dictOpen.Count > 0)
		{
			Position minCost = m_sortOpen[0];
			// The search stops when dest is taken from the open set, not when it is first seen,
			// which keeps the path shortest.
			if (minCost == dest)
			{
				GeneratePath(minCost);
				return true;
			}
			m_sortOpen.Remove(minCost);
			m_dictOpen.Remove(minCost);
			m_dictClose.Add(minCost, minCost.g);
			foreach (Position oth in Neighbor(minCost))
			{
				if (m_dictClose.ContainsKey(oth))
				{
					continue;
				}
				if (!GetPass(minCost, oth))
				{
					continue;
				}
				oth.g = minCost.g + 1;
				oth.f = oth.Distance(dest) + oth.g;


                // Hidden cells, the code-100 corners, and revealed treasure, chess pieces or
                // stairs (-2 to -5) are closed at once unless they are the target. A walk can end
                // on such a cell but never cross one.
                if (m_szn32Items[oth.x, oth.y] > 0 || m_szn32Items[oth.x, oth.y] == -100 || ((m_szn32Items[oth.x, oth.y] < -1 && m_szn32Items[oth.x, oth.y] > -6)&&oth!=dest))
				{
					m_dictClose.Add(oth, oth.g);
					continue;
				}
				if (!m_dictOpen.ContainsKey(oth))
				{
					m_sortOpen.Add(oth);
					m_dictOpen.Add(oth, oth);
					oth.prev = minCost;
					continue;
				}
				// The open node is kept unless this route reaches it in fewer steps. Otherwise the
				// old instance is swapped out of both open structures so the sorted list reflects
				// the new cost.
				if (m_dictOpen[oth].g <= oth.g)
				{
					continue;
				}
				m_sortOpen.Remove(m_dictOpen[oth]);
				m_dictOpen.Remove(oth);
				m_dictOpen.Add(oth, oth);
				m_sortOpen.Add(oth);
				oth.prev = minCost;
			}
		}
		return false;
	}

	/// <summary>
	/// Pushes cells from dest back along prev until the current cell, so the first step ends on top
	/// and the current cell is left out. If an earlier route still has cells, its next one is kept:
	/// the walk goes there first, then back to a copy of the current cell, then along the new
	/// route.
	/// </summary>
	private void GeneratePath(Position pos)
	{
		Position temp = null;
		if (m_stackPath.Count > 0)
		{
			temp = m_stackPath.Pop();
		}
		m_stackPath.Clear();
		while (pos != m_posCurrent)
		{
			m_stackPath.Push(pos);
			pos = pos.prev;
		}
		if (temp != null)
		{
			m_stackPath.Push(new Position(m_posCurrent));
			m_stackPath.Push(temp);
		}
	}

	private void Move()
	{
		if (m_bMoving)
		{
			return;
		}
		m_bMoving = true;
		Step();
	}

	private void Stop()
	{
		m_bMoving = false;
		m_stackPath.Clear();
	}

	/// <summary>
	/// Peeks rather than pops, because a cell is only popped once the player arrives there in
	/// OnStepArrive. A treasure, chess piece or unfinished upstairs first calls Battle with index x
	/// + y*8 (e.g. (3, 2) gives 19), and the player moves only after a win.
	/// </summary>
	private void Step()
	{
		if (m_stackPath.Count > 0 && m_bMoving)
		{
			Position pos = m_stackPath.Peek();
			int temp=m_szn32Items[pos.x,pos.y];
			if (temp == -2 || temp == -3 || (temp==-5 && !m_bFinished))
			{
                ParentWindow.Battle(pos.x+pos.y*8, (win) =>
                {
                    if (!win)
                    {
                        Stop();
                        return;
                    }

                    // A won treasure or chess-piece cell becomes a plain revealed cell (-1), so
                    // the retry below moves onto it.
                    if (temp == -2 || temp == -3)
                    {
                        m_szn32Items[pos.x, pos.y] = -1;
                        UnityEngine.Object.Destroy(m_szobjItems[pos.x, pos.y].gameObject);
                        if(temp==-2)
                        ParentWindow.RaiseTreasure();
                        if(temp==-3)
                        ParentWindow.RaiseMob();
                    }
                    if (temp == -5)
                    {
                        // Winning on the upstairs finishes the floor, and re-initialising the item
                        // removes its swords; -5 with m_bFinished set no longer battles.
                        m_bFinished = true;
                        m_szobjItems[pos.x, pos.y].Init(5, m_bFinished, pos.x==0);
                    }

                    // Peeks the same cell again, which is now passable.
                    Step();
                });
                return;
			}
			m_pobjPlayer.StepTo(GetPosition(pos), OnStepArrive);
			return;
		}
		// When the route is empty or the walk has stopped, the floor change still happens if the
		// player stands on stairs.
		Stop();
		int temp2 = m_szn32Items[m_posCurrent.x, m_posCurrent.y];
		if (temp2 == -4 || temp2 == -5)
		{
			if (temp2 == -4)
			{
				ParentWindow.DownStairs();
			}
			if (temp2 == -5)
			{
				ParentWindow.UpStairs();
			}
		}
	}

	/// <summary>
	/// Tween callback for one step: pops the reached cell and reveals around it. It then either
	/// leaves by the stairs, dropping the rest of the route, or steps on.
	/// </summary>
	private void OnStepArrive()
	{
        Position temppos = m_stackPath.Pop();
		Enter(temppos);
		int temp = m_szn32Items[temppos.x, temppos.y];
		if (temp == -4 || temp == -5)
		{
			Stop();
			if (temp == -4)
			{
				ParentWindow.DownStairs();
			}
			if (temp == -5)
			{
				ParentWindow.UpStairs();
			}
			return;
		}
		Step();
	}

	/// <summary>
	/// Turns a stick delta into one step along the dominant axis; positive y is up the screen,
	/// which is row y-1. For example, (0.2, 0.9) targets the cell above. GetPass rejects blocked or
	/// off-board steps before OnClick applies its own checks.
	/// </summary>
	public void OnLAxisMove(Vector2 delta)
	{
		Position pos;
		if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
		{
			if (delta.x > 0)
			{
				pos = new Position(m_posCurrent.x + 1, m_posCurrent.y);
			}
			else
			{
				pos = new Position(m_posCurrent.x - 1, m_posCurrent.y);
			}
		}
		else
		{
			if (delta.y > 0)
			{
				pos = new Position(m_posCurrent.x, m_posCurrent.y - 1);
			}
			else
			{
				pos = new Position(m_posCurrent.x, m_posCurrent.y + 1);
			}
		}
		if (!GetPass(m_posCurrent, pos))
		{
			return;
		}
		OnClick(pos);
	}
}
