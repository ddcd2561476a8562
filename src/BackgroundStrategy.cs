/*
 * Places the match board's background sprite and keeps it scrolled in step with the camera. OnInit
 * picks the sprite, scales the background root to the screen and camera, and precomputes two
 * corner rects, one in cells and one in pixels. OnSetValue later uses those rects to map a camera
 * cell to a background position. On a fresh load OnInit also fades out a copy of the sprite while
 * board input is paused. OnUnInit destroys only the sprite object, not the root passed in.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundStrategy : IBoardStrategy
{
    /// <summary>
    /// Root passed in by the caller; this class scales and moves it rather than the sprite itself.
    /// </summary>
    private GameObject _boardBackgroundObject;
    private GameObject _backgroundObject;
    private GameObject _fieldFader;

    private Vector2 _backSize;
    /// <summary>
    /// Both rects keep a far corner, not a size, in their width and height fields. The cells rect
    /// holds the last column and row index, and the pixels rect the background offsets that match
    /// the first and last cell.
    /// </summary>
    private Rect _backLevelRectInPixels;
    private Rect _backLevelRectInCells;
    private bool _reloaded;

    public BackgroundStrategy(GameObject boardObject, bool reload)
    {
        _boardBackgroundObject = boardObject;
        _backgroundObject = null;
        _reloaded = reload;
    }

    public void OnInit(MatchBoard board)
    {
        float scale = 1f;

        if (board.MatchBoardData.LevelType == LevelType.Cave)
            _backgroundObject = MatchAnimFabrik.InstantiateBackground(board, "CaveBackground", _boardBackgroundObject);
		else
		{
			string backName = string.Empty;
			int currentLevel = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
			// The first entry whose inclusive PointA..PointB range contains the current level
			// wins.
			foreach (var back in Singleton<GameManager>.Instance.GameData.XMLmapData.BacksData)
			{
				if (currentLevel >= back.PointA && currentLevel <= back.PointB)
				{
					backName = back.BackId;
					break;
				}
			}

			_backgroundObject = MatchAnimFabrik.InstantiateBackground(board, backName, _boardBackgroundObject);
		}

        SpriteRenderer spriteRenderer = _backgroundObject.GetComponent<SpriteRenderer>();
        Rect backRect = spriteRenderer.sprite.rect;
        _backSize = new Vector2(backRect.xMax, backRect.yMax);

        // A sprite reporting 1024x512 is treated as 2048x1024 for the scaling below.
        if (_backSize.x == 1024 && _backSize.y == 512) //WIDTH and HEIGHT back
        {
            _backSize.x = 2048;
            _backSize.y = 1024;
        }

		// Ratio turns screen pixels into world units times 100, and the next line makes scale =
		// orthographicSize * 200 / backHeight * 1.3. For example, size 5 and height 1024 give
		// about 1.27.
		float ratio = board.GetCamera().orthographicSize * 200 / Screen.height;
		scale *= ratio; 
		scale *= (Screen.height / _backSize.y) * 1.3f; 

		Vector2 screenSize = new Vector2((float)Screen.width, (float)Screen.height);

		screenSize *= ratio;
		_boardBackgroundObject.transform.localScale = new Vector3(scale, scale);

		_backSize *= scale;

		// For example, a 10x8 board gives (0, 0, 9, 7).
		_backLevelRectInCells = new Rect(0, 0, board.BoardSize.x - 1, board.BoardSize.y - 1);
		// Cell positions are in world units and are multiplied by 100 to match the pixel-sized
		// background values.
		Vector2 posA = board.GetCell((int)_backLevelRectInCells.x, (int)_backLevelRectInCells.y).transform.position * 100;
		Vector2 posB = board.GetCell((int)_backLevelRectInCells.width, (int)_backLevelRectInCells.height).transform.position * 100;

		_backLevelRectInPixels = new Rect
			(
				posA.x - screenSize.x / 2, 
				posA.y + screenSize.y / 2, 
				posB.x + screenSize.x / 2 - _backSize.x, 
				posB.y - screenSize.y / 2 + _backSize.y
			);

        // Only on a fresh load: a copy of the sprite on the under-UI effects layer is shown while
        // input is paused. After a 1 s delay it fades over 0.5 s, is destroyed, and input is
        // released.
        if (!_reloaded)
        {
            _fieldFader = GameObject.Instantiate(_backgroundObject) as GameObject;
            _fieldFader.transform.SetParent(_boardBackgroundObject.transform);
            _fieldFader.transform.position = Vector3.zero;
            _fieldFader.transform.localScale = Vector3.one;
            SpriteRenderer fadeRenderer = _fieldFader.GetComponent<SpriteRenderer>();
            fadeRenderer.sortingLayerName = Consts.SORTING_LAYER_UNDERUIEFFECTS;
            board.PauseType = BoardPauseType.BPT_Input;
            LeanTween.alpha(_fieldFader, 0, 0.5f).setDestroyOnComplete(true).setDelay(1).setOnComplete(() =>
            {
                _fieldFader = null;
                board.PauseType = BoardPauseType.BPT_None;
            });
        }
    }

    public void OnUnInit()
    {
        GameObject.Destroy(_backgroundObject);
        _backgroundObject = null;
    }

    public Bounds OrthographicBounds(Camera camera)
    {
        float screenAspect = (float)Screen.width / (float)Screen.height;
        float cameraHeight = camera.orthographicSize * 2f;
        Bounds bounds = new Bounds(
            camera.transform.position,
            new Vector3(cameraHeight * screenAspect, cameraHeight, 0f));
        return bounds;
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        // Other value types are ignored.
        if (type == BoardValueType.BVT_CameraMoves)
        {
            // Clamps the camera cell into the board so the background never moves past its
            // precomputed extremes.
            boardPos.x = Mathf.Max(boardPos.x, (int)_backLevelRectInCells.x);
            boardPos.y = Mathf.Max(boardPos.y, (int)_backLevelRectInCells.y);
            boardPos.x = Mathf.Min(boardPos.x, (int)_backLevelRectInCells.width);
            boardPos.y = Mathf.Min(boardPos.y, (int)_backLevelRectInCells.height);

            // Normalises against the last index, then interpolates between the two pixel corners.
            // For example, on a 10x8 board cell (4, 7) gives (0.44, 1), so y lands on the far
            // corner.
            Vector2 boardPosNorm = new Vector2(boardPos.x / _backLevelRectInCells.width, boardPos.y / _backLevelRectInCells.height);
			Vector2 pos = new Vector2(_backLevelRectInPixels.x + (_backLevelRectInPixels.width - _backLevelRectInPixels.x) * boardPosNorm.x,
                _backLevelRectInPixels.y + (_backLevelRectInPixels.height - _backLevelRectInPixels.y) * boardPosNorm.y);

            // Converts back from pixels to world units.
            pos /= 100;

            // An id of 1 animates over value seconds; any other id snaps at once.
            if (id == 1)
                LeanTween.move(_boardBackgroundObject, pos, value).setEase(LeanTweenType.easeInOutSine);
            else
                _boardBackgroundObject.transform.localPosition = pos;
        }
    }

	public void OnLevelComplete(MatchBoard board)
	{

	}
}
