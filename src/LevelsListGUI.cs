/*
 * Builds a debug grid of 200 level buttons at start and jumps to the tapped level. Each label is
 * the level number plus "CH" for challenge or "CV" for cave levels from the map data; a click
 * stores the current level for restoring, sets the new one and loads the challenge or normal
 * match-3 scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LevelsListGUI : MonoBehaviour {

	Vector2 btnSize = new Vector2 (60, 40);
	/// <summary>
	/// Column and row of the next button; it moves across 16 columns, then wraps to the next row.
	/// </summary>
	Vector2 cursor = new Vector2(0,0);
	Vector2 margin = new Vector2 (2, 2);

	void Start () {
		Font ArialFont = Resources.GetBuiltinResource<Font>("Arial.ttf");
		for (int i = 1; i <= 200; i++ ){
			GameObject obj = new GameObject ();
			obj.name = "LevelBtn_" + i;
			obj.transform.parent = this.transform;
			RectTransform objRect = obj.AddComponent<RectTransform> ();
			// Screen-space positions from the top-left: button 17 (column 0, row 1) lands at x =
			// 30, y = Screen.height - 20 - 42.
			objRect.position = new Vector3 ( btnSize.x / 2 + (btnSize.x + margin.x) * cursor.x,Screen.height - btnSize.y / 2 - (btnSize.y + margin.y) * cursor.y, 0);
			objRect.sizeDelta = btnSize;

			Button btn = obj.AddComponent<Button> ();
			Image image = obj.AddComponent<Image> ();
			btn.targetGraphic = image;


			ColorBlock cb = btn.colors;
			cb.highlightedColor = Color.green;
			btn.colors = cb;

			GameObject childObj = new GameObject ();

			Text txt = childObj.AddComponent<Text> ();

			childObj.transform.SetParent (obj.transform);
			childObj.transform.GetComponent<RectTransform> ().sizeDelta = new Vector2 (60, 30);
			childObj.transform.position = objRect.position;
			txt.color = Color.black;
			txt.font = ArialFont;
			txt.alignment = TextAnchor.MiddleCenter;
			// Level i reads map item i-1, so the map data must hold at least 200 items.
			string type = Singleton <GameManager > .Instance.GameData.XMLmapData.Items[i-1].Type;
			txt.text = i.ToString();
			if (type == "challenge") {
				txt.text += "CH";
			} else if (type == "cave") {
				txt.text += "CV";
			}

			AddListener (btn, i);
			cursor.x++;
			if (cursor.x == 16) {
				cursor.y++;
				cursor.x = 0;
			}

		}
	}

	void AddListener(Button b, int value)
	{
		// The lambda captures the parameter, a fresh variable per call, so each button keeps its
		// own level number.
		b.onClick.AddListener(() => OnLevelClick(value)); 

	}

	void OnLevelClick(int iLevel)
	{
		string type = Singleton <GameManager > .Instance.GameData.XMLmapData.Items[iLevel-1].Type;
		Singleton <GameManager > .Instance.Player.RestoreLevelNumberAfterLevelList = Singleton <GameManager > .Instance.Player.CurrentLevelNumber;
		Singleton <GameManager > .Instance.Player.CurrentLevelNumber = iLevel;
		if (type == "challenge") {
			Singleton <GameManager >.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3_CHALLANGE);
		} else {
			Singleton <GameManager >.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
		}
	}
}
