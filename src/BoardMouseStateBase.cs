/*
 * Base for the board's pointer-input states: the board passes down, move, up and double-click
 * events to the state it holds. GetStateType reports _type, which stays BMST_None unless a
 * subclass constructor sets it.
 */
using UnityEngine;

public abstract class BoardMouseStateBase
{
	protected BoardMouseStateType _type;
	protected MatchBoard          _board;

	public BoardMouseStateBase(MatchBoard board)
	{
		_type    = BoardMouseStateType.BMST_None;
		_board   = board;
	}
	
	public abstract void MouseDown(Vector2 pos, int button);
	public abstract void MouseMove(Vector2 pos);
	public abstract void MouseUp(Vector2 pos, int button);
	public abstract void MouseDoubleClick(Vector2 pos);

	public BoardMouseStateType GetStateType()
	{
		return _type;
	}
	
	public abstract void OnDestroy();
}
