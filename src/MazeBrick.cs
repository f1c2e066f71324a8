/*
 * Forwards a click on a floor brick to Maze.OnClick with the cell that Maze.Init gave it.
 */
using UnityEngine;

public class MazeBrick : MonoBehaviour
{
	private Maze.Position m_objPosition;
	private Maze m_pobjMaze;
	public void Init(Maze pMaze, Maze.Position pos)
	{
		m_pobjMaze = pMaze;
		m_objPosition = pos;
	}
	private void OnClick()
	{
        m_pobjMaze.OnClick(m_objPosition);
	}
}
