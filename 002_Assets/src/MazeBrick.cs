/*
 * Forwards a click on its brick to the Maze, passing the cell it was given.
 */
using UnityEngine;

public class MazeBrick : MonoBehaviour {
	private Maze.Position m_objPosition;
	private Maze m_pobjMaze;

	public void Init(Maze pMaze, Maze.Position pos) {
		m_pobjMaze = pMaze;
		m_objPosition = pos;
	}

	void OnClick() {
		m_pobjMaze.OnClick(m_objPosition);
	}
}
