/*
 * Keeps an undo/redo history of fill moves; carretPos counts how many moves are applied, and
 * entries past it are the redo tail.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorsList {

	public List<Move> moves = new List<Move>();


	public int carretPos;


	public void AddMove(int _layer, Vector2 _pos, Color _clr)
	{
		// After undoing, a new move overwrites the caret slot and drops the redo tail: with five
		// moves and caret 3, index 3 is replaced, index 4 is removed, and the caret becomes 4.
		if (moves.Count > carretPos) {
			moves[carretPos] = new Move (_layer, _pos, _clr);
			moves.RemoveRange (carretPos + 1, moves.Count - carretPos - 1);
		} else {
			moves.Add (new Move (_layer, _pos, _clr));
		}
		carretPos++;
	}

	public Move DecreaseCarretPos()
	{
		// Callers must keep carretPos above zero, since at zero this indexes -1 and throws.
		carretPos--;
		return moves[carretPos];
	}

	public Move IncreaseCarretPos()
	{

		carretPos++;
		return moves[carretPos-1];
	}


}



public class Move{

	public int layer;
	public Vector2 tapPosition;
	public Color color;

	public Move(int _layer, Vector2 _pos, Color _clr)
	{
		layer = _layer;
		tapPosition = _pos;
		color = _clr;
	}

	public override string ToString ()
	{
		return string.Format ("Layer {0}, tapPos {1}, color {2}", layer, tapPosition, color);
	}
}
