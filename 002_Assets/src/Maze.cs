/*
 * Runs one floor of an 8-by-4 grid maze. Init reads the floor's walls and item codes from JSON,
 * loads prefabs asynchronously, and builds the bricks, covers and wall sprites; the player piece
 * is placed only after all three load branches report back. A click on a brick goes to OnClick,
 * which runs an A* search (FindPath) over revealed cells and turns the result into a stack of
 * steps that Move, Step and OnStepArrive walk one cell at a time. Entering a cell reveals its
 * neighbours' items or walls. Stepping onto a treasure, a mob or locked upward stairs starts a
 * battle, and OnBattleResult then clears the cell, hands out rewards and resumes the walk. Item
 * codes are positive while hidden and negated once revealed, and that sign is the shared state
 * read by the click, search and step code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class Maze : MonoBehaviour {
	/// <summary>
	/// Grid parents for the bricks and the two wall sets; Reposition lays out their children. Items
	/// and the player are parented elsewhere and placed with GetPosition.
	/// </summary>
	public UIGrid m_pobjBricks;
	public UIGrid m_pobjWallHorzs;
	public UIGrid m_pobjWallVerts;
	public Transform m_pobjItems;

	/// <summary>
	/// Grid cell used both as a coordinate and as an A* search node. f, g and prev are search
	/// scratch data, while equality and hashing use only x and y, so freshly built neighbours match
	/// dictionary keys made from other instances of the same cell.
	/// </summary>
	public class Position {
		public Position(int _x, int _y) { x = _x; y = _y; }
		public Position(Position oth) { x = oth.x; y = oth.y; }

		public int x;
		public int y;
		public int f;
		public int g;

		public Position prev;

		public override bool Equals(System.Object oth) {
			if(oth.GetType()!=GetType())
				return false;
			else
				return (Position)oth==this;
		}

		/// <summary>
		/// With x in 0..7 and y in 0..3 no two cells collide; e.g. (3,2) hashes to 30002.
		/// </summary>
		public override int GetHashCode() {
			return x*10000+y;
		}

		/// <summary>
		/// Manhattan distance, used as the A* estimate: from (0,0) to (3,2) it is 5, and with
		/// four-way unit moves it never overestimates.
		/// </summary>
		public int Distance(Position pos) {
			return Mathf.Abs(x-pos.x)+Mathf.Abs(y-pos.y);
		}

		/// <summary>
		/// Compares by coordinates only; the reference checks come first so a null operand is never
		/// dereferenced.
		/// </summary>
		public static bool operator ==(Position a, Position b) {
			if (object.ReferenceEquals(a,null) || object.ReferenceEquals(b,null))
			{
				return object.ReferenceEquals(a,b); //return true if both are null
			}
			return a.x==b.x && a.y==b.y;
		}

		public static bool operator !=(Position a, Position b) {
			return !(a==b);
		}
	}

	/// <summary>
	/// Per-cell arrays are indexed [x,y] with x in 0..7 and y in 0..3. Horizontal-wall entry [x,y]
	/// separates (x,y) from (x+1,y); vertical-wall entry [x,y] separates (x,y) from (x,y+1).
	/// </summary>
	private UnityEngine.GameObject[,] m_szBricks = new UnityEngine.GameObject[8,4];
	private MazeItem[,] m_szobjItems = new MazeItem[8,4];
	private UnityEngine.GameObject[,] m_szWallHorzs = new UnityEngine.GameObject[7,4];
	private UnityEngine.GameObject[,] m_szWallVerts = new UnityEngine.GameObject[8,3];
	/// <summary>
	/// Item code per cell: positive while hidden, negated once revealed by CreateItem. 1 is empty,
	/// 2 treasure, 3 mob, 4 and 5 the two stairs, and 100 the fixed corners; -1 also marks a
	/// cleared treasure or mob cell.
	/// </summary>
	private int[,] m_szn32Items = new int[8,4];
	private bool[,] m_szbWallHorzs = new bool[7,4];
	private bool[,] m_szbWallVerts = new bool[8,3];
	private MazeShow m_pobjMazeShow;

	private UnityEngine.GameObject m_pobjBrickPrefab;
	private UnityEngine.GameObject m_pobjCoverPrefab;
	private UnityEngine.GameObject m_pobjStairsPrefab;
	private UnityEngine.GameObject m_pobjChessPiecePrefab;
	private UnityEngine.GameObject m_pobjTreasurePrefab;

	private MazeItem m_pobjPlayer;

	/// <summary>
	/// The brick's offset inside its grid plus the grid's own offset, so items and the player sit
	/// over the brick. It is only valid once Init has created the bricks.
	/// </summary>
	private Vector3 GetPosition(Position pos) {
		return m_szBricks[pos.x,pos.y].transform.localPosition+m_pobjBricks.transform.localPosition;
	}

	/// <summary>
	/// m_posCurrent is the player's cell, set in Init and on arrival in Enter, so during a step it
	/// is still the cell being left. m_stackPath holds the remaining steps with the next cell on
	/// top.
	/// </summary>
	private bool m_bFinished = false;
	private Position m_posCurrent;
	private Stack<Position> m_stackPath = null;
	private bool m_bMoving = false;
	private bool m_bInited = false;

	/// <summary>
	/// Counts the three asynchronous load branches (bricks, horizontal walls, vertical walls);
	/// OnInitFinish completes setup when it reaches zero.
	/// </summary>
	private int m_nInitCounter = 0;
	/// <summary>
	/// up picks the stairs cell the player starts on: code 4 when true, code 5 when false. Clicks
	/// are ignored until OnInitFinish sets m_bInited.
	/// </summary>
	public void Init(MazeShow pMazeShow, JsonData data, bool up) {
		m_bInited = false;
		m_nInitCounter = 0;
		m_pobjMazeShow = pMazeShow;

		if(m_stackPath==null)
			m_stackPath = new Stack<Position>();

		m_dictOpen = new Dictionary<Position, Position>();
		m_sortOpen = new SortList<Position>(new PositionComparer());
		m_dictClose = new Dictionary<Position, int>();

		m_bFinished = data["Map"]["IsFinish"].Equals(true);
		for(int i=0; i<7; ++i) {
			for(int j=0; j<4; ++j) {
				// WallRows holds 7 entries per row, so the wall right of column i in row j is at
				// index i+j*7. WallCols holds 3 entries per column, at index j+i*3.
				m_szbWallHorzs[i,j] = data["Map"]["WallRows"][i+j*7].Equals(1);
			}
		}
		for(int i=0; i<8; ++i) {
			for(int j=0; j<3; ++j) {
				m_szbWallVerts[i,j] = data["Map"]["WallCols"][j+i*3].Equals(1);
			}
		}

		m_nInitCounter = 3;
		// Prefabs load one after another through nested callbacks, and bricks and items are built
		// only in the innermost callback, once all five exist. The chess-piece prefab loaded here
		// is also the one OnInitFinish uses for the player.
		ResourceSystem.Load("GUI/Maze/Prefabs/Brick", delegate(Object asset){
			m_pobjBrickPrefab = asset as GameObject;

			ResourceSystem.Load("GUI/Maze/Prefabs/Item_cover", delegate(Object asset1){
				m_pobjCoverPrefab = asset1 as GameObject;

				ResourceSystem.Load("GUI/Maze/Prefabs/Item_stairs", delegate(Object asset2){
					m_pobjStairsPrefab = asset2 as GameObject;

					ResourceSystem.Load("GUI/Maze/Prefabs/Item_chesspiece", delegate(Object asset3){
						m_pobjChessPiecePrefab = asset3 as GameObject;

						ResourceSystem.Load("GUI/Maze/Prefabs/Item_icon", delegate(Object asset4){
							m_pobjTreasurePrefab = asset4 as GameObject;

							m_pobjBricks.transform.DetachChildren();

							// Row by row with x fastest, matching the Items array index i+j*8.
							for (int j=0; j<4; ++j)
							for (int i=0; i<8; ++i) {
								if (m_szBricks[i,j]!=null)
									Destroy(m_szBricks[i,j]);
								m_szBricks[i,j] = (Instantiate(m_pobjBrickPrefab) as GameObject);
								m_szBricks[i,j].transform.parent = m_pobjBricks.transform;
								m_szBricks[i,j].transform.localPosition = Vector3.zero;
								m_szBricks[i,j].transform.localScale = Vector3.one;
								m_szBricks[i,j].name = "brick_"+j+i;
								m_pobjBricks.Reposition();
								MazeBrick brick = m_szBricks[i,j].GetComponent<MazeBrick>();
								Position npos = new Position(i,j);
								brick.Init(this, npos);

								m_szn32Items[i,j] = int.Parse(data["Map"]["Items"][i+j*8].ToString());
								// The two opposite corners are forced to code 100 whatever the
								// data says. Once revealed as -100 they can be neither clicked nor
								// pathed through.
								if ((i==0&&j==0) || (i==7&&j==3)) m_szn32Items[i,j] = 100;

								// The arrival stairs cell becomes the start and gets neither a
								// cover nor an item, so its code stays positive until a
								// neighbour's Enter reveals it.
								if ((up && m_szn32Items[i,j]==4)
								|| (!up && m_szn32Items[i,j]==5)) {
									m_posCurrent = npos;
								}
								else {
									// Unless the floor is finished with all treasure and mobs
									// cleared, each other cell starts under a cover that
									// CreateItem later destroys; otherwise items are shown at
									// once.
									if (!m_bFinished || !m_pobjMazeShow.AllTreasureGot || !m_pobjMazeShow.AllMobSlain) {
										if (m_szobjItems[i,j]!=null)
											Destroy(m_szobjItems[i,j].gameObject);
										m_szobjItems[i,j] = (Instantiate(m_pobjCoverPrefab) as GameObject).GetComponent<MazeItem>();
										m_szobjItems[i,j].transform.parent = m_szBricks[i,j].transform;
										m_szobjItems[i,j].transform.localPosition = Vector3.zero;
										m_szobjItems[i,j].transform.localScale = Vector3.one;
									} else {
										if ((m_szn32Items[i,j]==4 && m_pobjMazeShow.Floor==1) || (m_szn32Items[i,j]==5 && m_pobjMazeShow.Floor==m_pobjMazeShow.FloorMax))
											m_szn32Items[i,j] = 1; //already got, so no item here
										CreateItem(npos);
									}
								}
							}
							m_pobjBricks.Reposition();
							OnInitFinish();
						});
					});
				});
			});
		});

		// Wall objects are always created, but their sprites stay hidden unless the floor is fully
		// cleared and the wall exists. Enter then shows single walls with a Show message as they
		// are discovered.
		m_pobjWallHorzs.transform.DetachChildren();
		ResourceSystem.Load("GUI/Maze/Prefabs/Wall_horz", delegate(Object prefab){
			for (int i=0; i<7; ++i)
				for (int j=0; j<4; ++j) {
					if (m_szWallHorzs[i,j]!=null)
						Destroy(m_szWallHorzs[i,j]);
					m_szWallHorzs[i,j] = (Instantiate(prefab) as GameObject);
					m_szWallHorzs[i,j].transform.parent = m_pobjWallHorzs.transform;
					m_szWallHorzs[i,j].transform.localPosition = Vector3.zero;
					m_szWallHorzs[i,j].transform.localScale = Vector3.one;
					m_szWallHorzs[i,j].name = "wall_"+j+i;
					UISprite sp = m_szWallHorzs[i,j].GetComponentInChildren<UISprite>();
					// Depth grows with the row, so cells with larger y draw over smaller y; items
					// and the player use SetDepth(y) the same way.
					sp.depth = j*5;
					if (!m_bFinished || !m_pobjMazeShow.AllTreasureGot || !m_pobjMazeShow.AllMobSlain
					|| !m_szbWallHorzs[i,j]) {
						sp.gameObject.SetActive(false);
					}
				}

			m_pobjWallHorzs.Reposition();
			OnInitFinish();
		});
		m_pobjWallVerts.transform.DetachChildren();
		ResourceSystem.Load("GUI/Maze/Prefabs/Wall_vert", delegate(Object prefab){
			for (int i=0; i<8; ++i)
				for (int j=0; j<3; ++j) {
					if (m_szWallVerts[i,j]!=null)
						Destroy(m_szWallVerts[i,j]);
					m_szWallVerts[i,j] = (Instantiate(prefab) as GameObject);
					m_szWallVerts[i,j].transform.parent = m_pobjWallVerts.transform;
					m_szWallVerts[i,j].transform.localPosition = Vector3.zero;
					m_szWallVerts[i,j].transform.localScale = Vector3.one;
					m_szWallVerts[i,j].name = "wall_"+i+j;
					UISprite sp = m_szWallVerts[i,j].GetComponentInChildren<UISprite>();
					sp.depth = j*5+4;
					if (!m_bFinished || !m_pobjMazeShow.AllTreasureGot || !m_pobjMazeShow.AllMobSlain
					|| !m_szbWallVerts[i,j]) {
						sp.gameObject.SetActive(false);
					}
				}

			m_pobjWallVerts.Reposition();
			OnInitFinish();
		});
	}

	/// <summary>
	/// Runs once per load branch, and the m_bInited guard makes extra calls harmless. Only after
	/// the third call, when the brick chain has also set m_posCurrent and the chess-piece prefab,
	/// is the player created and placed.
	/// </summary>
	private void OnInitFinish() {
		if (m_bInited)
			return;
		m_nInitCounter--;
		if (m_nInitCounter<=0) {
			m_bInited = true;

			// The player piece survives later Init calls and is reused.
			if (!m_pobjPlayer) {
				GameObject obj = Instantiate(m_pobjChessPiecePrefab) as GameObject;
				obj.transform.parent = transform;
				obj.transform.localScale = Vector3.one;
				obj.name = "MazePlayer";
				m_pobjPlayer = obj.GetComponent<MazeItem>();
				m_pobjPlayer.Init(0, m_bFinished, false);
			}

			Enter(m_posCurrent);
		}
	}

	/// <summary>
	/// Reveals one cell's item; a negative code means the cell is already revealed, so repeat calls
	/// do nothing. Code 1 only removes the cover. The final sign flip marks the cell revealed, e.g.
	/// a hidden mob 3 becomes -3.
	/// </summary>
	private void CreateItem(Position tpos) {
		if (m_szn32Items[tpos.x,tpos.y]<0)
			return;

		if (m_szobjItems[tpos.x,tpos.y]!=null)
			Destroy(m_szobjItems[tpos.x,tpos.y].gameObject);
		switch (m_szn32Items[tpos.x,tpos.y]) {
		case 1:
			m_szobjItems[tpos.x,tpos.y] = null;
			break;
		case 2:
			m_szobjItems[tpos.x,tpos.y] = (Instantiate(m_pobjTreasurePrefab) as GameObject).GetComponent<MazeItem>();
			break;
		case 3:
			m_szobjItems[tpos.x,tpos.y] = (Instantiate(m_pobjChessPiecePrefab) as GameObject).GetComponent<MazeItem>();
			break;
		case 4:
		case 5:
			m_szobjItems[tpos.x,tpos.y] = (Instantiate(m_pobjStairsPrefab) as GameObject).GetComponent<MazeItem>();
			if (m_szn32Items[tpos.x,tpos.y]==5)
				Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.MazeStairsExplore);
			break;
		case 100:
			m_szobjItems[tpos.x,tpos.y] = (Instantiate(m_pobjChessPiecePrefab) as GameObject).GetComponent<MazeItem>();
			break;
		}
		if (m_szobjItems[tpos.x,tpos.y]!=null) {
			m_szobjItems[tpos.x,tpos.y].transform.parent = m_pobjItems;
			m_szobjItems[tpos.x,tpos.y].transform.localPosition = GetPosition(tpos);
			m_szobjItems[tpos.x,tpos.y].transform.localScale = Vector3.one;
			// The third argument is true only for cells in column 0.
			m_szobjItems[tpos.x,tpos.y].Init(m_szn32Items[tpos.x,tpos.y],m_bFinished,tpos.x==0);
			m_szobjItems[tpos.x,tpos.y].SetDepth(tpos.y);
		}

		m_szn32Items[tpos.x,tpos.y] = -m_szn32Items[tpos.x,tpos.y];
	}

	/// <summary>
	/// Moves the player onto a cell and explores around it. For each in-grid neighbour, a wall
	/// between them is shown; otherwise the neighbour's item is revealed, so cells behind walls
	/// stay hidden.
	/// </summary>
	private void Enter(Position opos) {
		m_posCurrent = opos;
		m_pobjPlayer.transform.localPosition = GetPosition(opos);
		m_pobjPlayer.SetDepth(opos.y);
		int x = opos.x;
		int y = opos.y;

		List<Position> neibor = Neighbor(opos);
		foreach (Position otpos in neibor) {
			int minx = Mathf.Min(otpos.x, x);
			int miny = Mathf.Min(otpos.y, y);
			// For a horizontal neighbour miny equals y, and for a vertical one minx equals x, so
			// the min pair indexes the shared wall; e.g. (3,1) and (4,1) share horizontal wall
			// [3,1].
			if (x!=otpos.x && m_szbWallHorzs[minx,miny]) {
				m_szWallHorzs[minx,miny].SendMessage("Show",true);
			} else if (y!=otpos.y && m_szbWallVerts[minx,miny]) {
				m_szWallVerts[minx,miny].SendMessage("Show",true);
			} else {
				CreateItem(otpos);
			}
		}
	}

	/// <summary>
	/// Up to four new Position objects for the in-bounds orthogonal neighbours; walls are ignored
	/// here. New objects let FindPath store g, f and prev per node.
	/// </summary>
	private List<Position> Neighbor(Position pos) {
		List<Position> llist = new List<Position>();
		if (pos.x-1>=0)
			llist.Add(new Position(pos.x-1,pos.y));
		if (pos.x+1<8)
			llist.Add(new Position(pos.x+1,pos.y));
		if (pos.y-1>=0)
			llist.Add(new Position(pos.x,pos.y-1));
		if (pos.y+1<4)
			llist.Add(new Position(pos.x,pos.y+1));
		return llist;
	}

	/// <summary>
	/// Accepts only revealed cells (code zero or below) other than the fixed corners. A click
	/// during a walk replaces the path, and Move then returns early because the running step chain
	/// picks up the new stack.
	/// </summary>
	public void OnClick(Position pos) {
		if (!m_bInited)
			return;
		if (!IsValid(pos))
			return;
		if (m_szn32Items[pos.x,pos.y]>0)
			return;
		if (m_szn32Items[pos.x,pos.y]==-100)
			return;
		if (FindPath(pos)) {
			Move();
		}
	}

	private bool IsValid(Position pos) {
		if (pos.x<0 || pos.x>=8)
			return false;
		if (pos.y<0 || pos.y>=4)
			return false;
		return true;
	}

	/// <summary>
	/// True only for orthogonally adjacent in-grid cells with no wall between; the same cell or a
	/// diagonal gives false.
	/// </summary>
	public bool GetPass(Position from, Position to) {
		if (!IsValid(from) || !IsValid(to))
			return false;
		if (from.x==to.x) {
			if (Mathf.Abs(from.y-to.y)!=1)
				return false;
			int miny = Mathf.Min(from.y, to.y);
			if (m_szbWallVerts[from.x,miny])
				return false;
			return true;
		} else if (from.y==to.y) {
			if (Mathf.Abs(from.x-to.x)!=1)
				return false;
			int minx = Mathf.Min(from.x, to.x);
			if (m_szbWallHorzs[minx,from.y])
				return false;
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// A* tables: m_sortOpen orders open nodes, m_dictOpen finds the stored open node for a cell,
	/// and m_dictClose holds cells that are done or may not be entered.
	/// </summary>
	SortList<Position> m_sortOpen;
	Dictionary<Position, Position> m_dictOpen;
	Dictionary<Position, int> m_dictClose;

	/// <summary>
	/// Lower f first. On equal f, the larger g (further from the start) comes first. x and y then
	/// break ties, so distinct cells never compare equal.
	/// </summary>
	private class PositionComparer : IComparer<Position> {
		public int Compare(Position a, Position b) {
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
	/// A* from m_posCurrent to dest with unit step cost. On success m_stackPath is rebuilt and true
	/// is returned; if the open set empties, dest is unreachable and the stack is left as it was.
	/// </summary>
	private bool FindPath(Position dest) {
		m_sortOpen.Clear();
		m_dictOpen.Clear();
		m_dictClose.Clear();
		// The start's prev is not reset, since GeneratePath stops on reaching the start cell.
		m_posCurrent.g = 0;
		m_posCurrent.f = m_posCurrent.Distance(dest) + m_posCurrent.g;
		m_sortOpen.Add(m_posCurrent);
		m_dictOpen.Add(m_posCurrent, m_posCurrent);
		while (m_dictOpen.Count > 0) {
			Position node = m_sortOpen[0]; //the smallest element
			if (node == dest) {
				GeneratePath(node);
				return true;
			}

			m_sortOpen.Remove(node);
			m_dictOpen.Remove(node);
			m_dictClose.Add(node, node.g);

			List<Position> neibor = Neighbor(node);
			foreach (Position target in neibor) {
				if (m_dictClose.ContainsKey(target)
				|| !GetPass(node,target)) //target is obstacle
					continue;

				target.g = node.g + 1;
				target.f = target.Distance(dest) + target.g;

				// Hidden cells, the corners and revealed treasure, mob or stairs cells (-2 to -5)
				// block the way and are closed at once. Such a cell may still be the destination,
				// so clicking a mob routes right up to it. Empty revealed cells (-1 or 0) are
				// walkable.
				if (m_szn32Items[target.x,target.y]>0
				|| m_szn32Items[target.x,target.y]==-100
				|| (m_szn32Items[target.x,target.y]<-1 && m_szn32Items[target.x,target.y]>-6 && target!=dest)) {
					m_dictClose.Add(target, target.g);
					continue;
				}
				//target is not in open table
				if (!m_dictOpen.ContainsKey(target)) {
					m_sortOpen.Add(target);
					m_dictOpen.Add(target, target);
				}
				//target is in open table and need to update
				else if (m_dictOpen[target].g > target.g) {
					//remove from next_states if target is already in there
					m_sortOpen.Remove(m_dictOpen[target]);
					//remove from open table
					m_dictOpen.Remove(target);
					//add to open table
					m_dictOpen.Add(target, target);
					//add to next_states
					m_sortOpen.Add(target);
				} else {
					continue;
				}
				// Set only for nodes just added or improved, so following prev from dest ends at
				// the start.
				target.prev = node;
			}
		}
		return false;
	}

	/// <summary>
	/// Puts the first step on top: the path start-&gt;A-&gt;B gives A above B. If a step was in
	/// progress, the stack becomes that step's target, then the start cell, then the new path, so
	/// the piece finishes its move and walks back first.
	/// </summary>
	private void GeneratePath(Position pos) {
		Position last = null;
		if (m_stackPath.Count>0) last = m_stackPath.Pop();
		m_stackPath.Clear();
		while (pos!=m_posCurrent) {
			m_stackPath.Push(pos);
			pos = pos.prev;
		}
		if (last!=null) {
			m_stackPath.Push(new Position(m_posCurrent));
			m_stackPath.Push(last);
		}
	}

	/// <summary>
	/// Starts the step chain only if none is running.
	/// </summary>
	private void Move() {
		if (m_bMoving)
			return;
		m_bMoving = true;
		Step();
	}

	private void Stop() {
		m_bMoving = false;
		m_stackPath.Clear();
	}

	/// <summary>
	/// Peeks at the next cell without removing it. A treasure, a mob, or code-5 stairs on an
	/// unfinished floor opens a battle for that cell (index x+y*8, as in Items) with the maze view
	/// hidden. Other cells are tweened to and popped in OnStepArrive. With no steps left, the walk
	/// stops, and standing on stairs changes floor.
	/// </summary>
	private void Step() {
		if (m_stackPath.Count>0 && m_bMoving) {
			Position pos = m_stackPath.Peek();
			int item = m_szn32Items[pos.x,pos.y];
			if (item==-2 || item==-3 || (item==-5 && !m_bFinished)) {
				m_pobjMazeShow.gameObject.SetActive(false);
				UISystem.Instance.CreateLayer("Battle/BattleGround", delegate(GameObject layer){
					BattleGround battle = layer.GetComponent<BattleGround>();
					battle.StartMazeBattle(m_pobjMazeShow,pos.x+pos.y*8, OnBattleResult);
				});
			} else {
				m_pobjPlayer.StepTo(GetPosition(pos), OnStepArrive);
			}
		} else {
			Stop();
			Position pos = m_posCurrent;
			int item = m_szn32Items[pos.x,pos.y];
			if (item==-4 || item==-5) {
				if (item==-4) { //goto bottom floor
					m_pobjMazeShow.DownStairs();
				}
				if (item==-5) { //goto upper floor
					m_pobjMazeShow.UpStairs();
				}
			}
		}
	}

	/// <summary>
	/// Reaching stairs ends the walk and changes floor; otherwise the chain continues.
	/// </summary>
	private void OnStepArrive() {
		Position pos = m_stackPath.Pop();
		Enter(pos);

		int item = m_szn32Items[pos.x,pos.y];
		if (item==-4 || item==-5) {
			Stop();
			if (item==-4) { //goto bottom floor
				m_pobjMazeShow.DownStairs();
			}
			if (item==-5) { //goto upper floor
				m_pobjMazeShow.UpStairs();
			}
		} else {
			Step();
		}
	}

	/// <summary>
	/// A null result stops the walk and returns. Otherwise awards are queued into BonusShow; a win
	/// clears the fought cell and resumes the walk, while a loss stops it. Either way the
	/// experience fields come from the result, coins are added and 2 energy is deducted.
	/// </summary>
	private void OnBattleResult(bool bWin, JsonData result) {
		if (result==null) {
			Stop();
			return;
		}

		int nGotCoins = int.Parse(result["Award"]["Coins"].ToString());

		if (bWin) {
			// The battle's cell is still on top, since Step only peeked before the battle.
			var cur = m_stackPath.Peek();
			int item = m_szn32Items[cur.x,cur.y];

			bool bClear = false;
			// Holds the last card of four stars or more, so a qualifying clear card overrides the
			// award card.
			CardInfo eliteCard = null;
			if (!result["Award"]["CardId"].Equals(0)) {
				CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(result["Award"]["CardId"].ToString());
				if (cardInfo!=null && cardInfo.Star >= 4)
					eliteCard = cardInfo;
				BonusShow.AddBonus("Card_"+result["Award"]["CardId"]);
			}
			//碎片
			if (result["Award"].Contains("Chip")) {
				BonusShow.AddBonus("Chip_"+result["Award"]["Chip"]);
			}
			//卡牌碎片
			if( result.Contains("CardChip") ){
				for( int i=0 ; i<result["CardChip"].Count;i++){
					CardInfo cardInfo =Singleton<CardDataBase>.Instance.GetCardForID( result["CardChip"][i]["ChipId"].ToString() );
					if (cardInfo != null) {
						string cardChip = "CardChip_"+result["CardChip"][i]["ChipId"].ToString()+"_"+result["CardChip"][i]["Num"].ToString();
						BonusShow.AddBonus(cardChip);
					}
				}
			}
			//分身卡
			if (result["Award"].Contains("SecondDropCard")) {
				for (int i=0; i<result["Award"]["SecondDropCard"].Count; ++i) {
					BonusShow.AddBonus("Card_"+result["Award"]["SecondDropCard"][i]["CardId"]);
				}
			}
			if (result["Clear"]["IsClear"].Equals(1)) {
				bClear = true;
				if (!result["Clear"]["Coins"].Equals(0)) {
					// Clear coins add to the award coins; e.g. 50 plus 30 credits 80 at the end.
					nGotCoins += int.Parse(result["Clear"]["Coins"].ToString());
					BonusShow.AddBonus("MazeCoinsExp_"+result["Clear"]["Coins"]+"_0");
				}
				if (!result["Clear"]["CardId"].Equals(0)) {
					CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(result["Clear"]["CardId"].ToString());
					if (cardInfo!=null && cardInfo.Star>=4)
						eliteCard = cardInfo;
					BonusShow.AddBonus("MazeCard_"+result["Clear"]["CardId"]);
				}
				if (result["Clear"].Contains("SecondDropCard")) {
					for (int i=0; i<result["Clear"]["SecondDropCard"].Count; ++i) {
						BonusShow.AddBonus("Card_"+result["Clear"]["SecondDropCard"][i]["CardId"]);
					}
				}
			}

			// Runs after the bonus display closes. A clear shows a success box whose OK backs out
			// of the maze view, an elite card may prompt sharing, and a higher server level
			// refreshes user info.
			BonusShow.Show(delegate(int ret){
				if (bClear) {
					UISystem.Instance.CreateMessageBox("CommonWindows/OK_MsgBox", delegate(GameObject layer){
						var script = layer.GetComponent<Agree_Cancel_MsgBox>();
						if (m_pobjMazeShow.MapID=="100") {
							script.Init("mystic_cleartips");
						}else{
							script.Init("mazeChallengeSuccess");
						}
						script.SetCallback(delegate(int ret2){
							UISystem.Instance.Backward(m_pobjMazeShow.gameObject);
						});
					});
				}
				if (eliteCard!=null) {
					if (!GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC) && !GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91)
					    && !GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk) && !GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP)
					    && !GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91) && !GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi)) {
						UISystem.Instance.CreateMessageBox("CommonWindows/SoftBlogMsgBox", UISystem.Layer.Layer_MessageBox_High, delegate(GameObject layer) {
							var script = layer.GetComponent<SoftBlogMsgBox>();
							script.Init("Push_weibo2", eliteCard.StarLv, eliteCard.CardName, UserData.Instance.Info.InviteCode);
						});
					}
				}
				if (int.Parse(result["User"]["Level"].ToString())>UserData.Instance.Info.Level) {
					UserData.Instance.RequestUserInfo();
				}
			});

			// The defeated cell becomes empty and revealed (-1) so paths can enter it, and the
			// floor's treasure or mob count is raised.
			if (item==-2 || item==-3) {
				m_szn32Items[cur.x,cur.y] = -1;
				Destroy(m_szobjItems[cur.x,cur.y].gameObject);
				if (item==-2) {
					m_pobjMazeShow.RaiseTreasure();
				}
				if (item==-3) {
					m_pobjMazeShow.RaiseMob();
				}
			}

			// With the floor now finished, the following Step walks onto the stairs and
			// OnStepArrive goes upstairs.
			if (item==-5) { //upper maze stairs
				m_bFinished = true;
				m_szobjItems[cur.x,cur.y].Init(5,m_bFinished,cur.x==0);
			}

			Step();
		} else {
			Stop();
		}

		int staminaReq = 2;
		// Experience values are overwritten with the server's figures, not accumulated.
		UserData.Instance.Info.Exp = int.Parse(result["User"]["Exp"].ToString());
		UserData.Instance.Info.PrevExp = int.Parse(result["User"]["PrevExp"].ToString());
		UserData.Instance.Info.NextExp = UserData.Instance.Info.NextExpParse(result["User"]["NextExp"].ToString());
		UserData.Instance.Info.Coins += nGotCoins;
		UserData.Instance.Info.Energy -= staminaReq;

		m_pobjMazeShow.gameObject.SetActive(true);
	}
}
