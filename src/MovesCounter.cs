/*
 * Shows the player's remaining moves in the match UI and reacts to game events to change that
 * display. At level start, StartInit fills in the base, extra and total moves, colours them by
 * horse state or level type, and sets the counter directly. Later move changes arrive through
 * OnChangeMovesEvent and are tweened one integer at a time through UpdateCount. UpdateCount keeps
 * _currentCount equal to the shown number and switches on blinking and shaking at ten moves or
 * fewer, which Update then plays every frame. Other events swap the counter for a morningstar
 * counter by cross-fading alpha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MovesCounter : MonoBehaviour
{
	/// <summary>
	/// UpdateCount blinks and shakes only for counts from 1 up to this value. Shake strength is (11
	/// - count) * 0.3, so 10 moves gives 0.3 and 1 move gives 3.0.
	/// </summary>
	private const int MIN_MOVES_TO_START_SHAKE = 10;
	private const float MAX_SHAKE_STRENGTH = 3.0f;
	/// <summary>
	/// Seconds of counter tween per move of difference. Going from 30 to 20 takes 10 * 0.005 = 0.05
	/// s.
	/// </summary>
	private const float CHANGE_SPEED = 0.005f;
	private const float SHOW_HIDE_SPEED = 0.2f;
	private const float MORNING_CHANGE_SPEED = 0.2f;

	public GameObject PlusPowerUpPrefab;

	public Text CounterText;
	public Text MovesText;

	public GameObject BackImage;

	/// <summary>
	/// The number last written to CounterText. OnChangeMovesEvent starts its tween here, so a new
	/// change continues from what is on screen.
	/// </summary>
	private int _currentCount = 0;

	private GameObject _popup;
	private GameObject _textLabel;
	private GameObject _morningstarIcon;
	private GameObject _morningstarCounter;


	public Text Moves;
	public Text PlusMoves;
	public Text TotalMoves;
	public Image Icon;

	public List<Sprite> HorseSprites;
	public Sprite OilCanSprite;
	public GameObject Line;
	public Color NormalColor;
	public Color GoodColor;
	public Color MalnColor;
	public Color NeutralColor;
	public Color HealthyColor;
	public Color DyingColor;
	public Color BadColor;

	//blinking
	private bool _updateBlinkShake = false;
	/// <summary>
	/// Seconds since the last red flash. Update starts a new flash every 2 s while blinking is on.
	/// </summary>
	private float _blickTimer = 0.0f;

	//shaking
	private float _shakeStrength = 0.0f;
	/// <summary>
	/// The resting position of BackImage, read once in Start. Each shake frame sets BackImage to
	/// this position plus a new random offset, so the jitter never builds up.
	/// </summary>
	private Vector3 _startShakePos;

	//actions worker
	private ZActionWorker _actionWorker;

	// Use this for initialization
	void Start()
	{
		// Update runs the worker every frame, and Unity calls Start before the first Update, so
		// the worker exists by then.
		_actionWorker = new ZActionWorker();
		_startShakePos = BackImage.transform.localPosition;
		_blickTimer = 0f;
		_updateBlinkShake = false;
		// These children are found by name. FadeToGameObject and the morningstar handlers depend
		// on these exact names.
		_morningstarIcon = HelperFunctions.GetChildGameObject(this.gameObject, "MorningstarIcon");
		_morningstarCounter = HelperFunctions.GetChildGameObject(this.gameObject, "MorningstarCounter");
		_textLabel = HelperFunctions.GetChildGameObject(this.gameObject, "TextLabel");
		_popup = HelperFunctions.GetChildGameObject(this.gameObject, "PopUp");
		Text textLabelText = _textLabel.GetComponent<Text>();
		textLabelText.text = Localer.GetText("moves");
	}

	private void OnPowerUpUsedEvent(EventData e)
	{
		GameData.PowerUpType type = (GameData.PowerUpType)e.Data["type"];
		if (type == GameData.PowerUpType.Boots)
		{
		}
	}

	private void PlayPopupAddEffect()
	{
		// Spawns a "+20" popup as a child of the counter and moves it over 1 s. Its text fades in
		// over 0.2 s and fades out from 0.75 s to 0.95 s. The popup is destroyed at 1.1 s, after
		// the fade has ended.
		var popup = Instantiate(PlusPowerUpPrefab, transform.position, transform.rotation) as GameObject;
		popup.transform.Find("Text").GetComponent<Text>().text = "+20";
		popup.transform.SetParent(transform, false);
		GameObject textObject = popup.transform.Find("Text").gameObject;
		// Uses the buy window's offset, so this popup travels the same distance as that effect.
		Vector3 popupPos = PowerupBuyWindowUIController.BUY_POWERUP_EFFECT_DISTANCE;
		LeanTween.moveLocal(popup, popupPos, 1f).setEase(LeanTweenType.easeOutQuad);
		LeanTween.textAlpha(textObject.GetComponent<RectTransform>(), 1f, 0.2f);
		LeanTween.textAlpha(textObject.GetComponent<RectTransform>(), 0f, 0.2f).setDelay(0.75f);

		Destroy(popup, 1.1f);
	}

	/// <summary>
	/// Reads the move numbers from the event. When saved values are present, they replace the extra
	/// and current moves. Example: start 20 and extra 5 with no save shows total 25 and counter 25.
	/// Adding loaded_extramoves 3 and loaded_moves 12 shows total 23 and counter 12.
	/// </summary>
	public void StartInit(EventData e)
	{
		int startMoves = (int)e.Data["start_moves"];
		int extraMoves = (int)e.Data["extra_moves"];
		int sumMoves = startMoves + extraMoves;
		int currentMoves = sumMoves;
		if (e.Data.ContainsKey("loaded_extramoves"))
		{
			extraMoves = (int)e.Data["loaded_extramoves"];
			currentMoves = (int)e.Data["loaded_moves"];
			sumMoves = startMoves + extraMoves;
		}
		GameData.HorseState hs = (GameData.HorseState)e.Data["horse_state"];
		LevelType ltype = (LevelType)e.Data["level_type"];
		Moves.gameObject.SetActive(true);
		PlusMoves.gameObject.SetActive(true);
		TotalMoves.gameObject.SetActive(true);
		Icon.gameObject.SetActive(true);
		Line.gameObject.SetActive(true);
		if (ltype == LevelType.Normal)
		{
			// A negative HorseType falls back to oil-can colouring, and the icon keeps whatever
			// sprite it already has.
			if (Singleton<GameManager>.Instance.Settings.User.HorseType >= 0)
			{
				// HorseType is used directly as an index, so it must be below the number of
				// HorseSprites.
				Icon.sprite = HorseSprites[Singleton<GameManager>.Instance.Settings.User.HorseType];
				Icon.SetNativeSize();
				// The negative x scale mirrors the horse sprite horizontally.
				Icon.transform.localScale = new Vector3(-0.18f, 0.18f, 1.0f);
				ColorizeHorse(extraMoves, hs);
			}
			else
			{
				// Colorize OilCan
				ColorizeOilCan(extraMoves);
			}
		}
		else if (ltype == LevelType.Cave)
		{
			Icon.sprite = OilCanSprite;
			Icon.SetNativeSize();
			Icon.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
			ColorizeOilCan(extraMoves);
		}
		Moves.text = startMoves.ToString() + " " + Localer.GetText("Moves");
		TotalMoves.text = sumMoves.ToString() + " " + Localer.GetText("Moves");
		// Sets the counter directly, without a tween, so _currentCount and the blink state start
		// at the current number of moves.
		UpdateCount(currentMoves);
	}
	/// <summary>
	/// Colours the extra-moves text by its sign. Positive gets "+" and GoodColor. Negative already
	/// carries "-" from ToString and gets BadColor. Zero shows "+0" in NeutralColor.
	/// </summary>
	private void ColorizeOilCan(int extraMoves)
	{
		if (extraMoves > 0)
		{
			PlusMoves.text = "+" + extraMoves.ToString();
			PlusMoves.color = GoodColor;
			TotalMoves.color = GoodColor;
		}
		else if (extraMoves < 0)
		{
			PlusMoves.text = extraMoves.ToString();
			PlusMoves.color = BadColor;
			TotalMoves.color = BadColor;
		}
		else
		{
			PlusMoves.text = "+" + extraMoves.ToString();
			PlusMoves.color = NeutralColor;
			TotalMoves.color = NeutralColor;
		}
	}
	/// <summary>
	/// Uses the same sign rule for the text as ColorizeOilCan, but takes the colour from the horse
	/// state. Any state other than Healthy, Normal or Malnourished gets DyingColor.
	/// </summary>
	private void ColorizeHorse(int extraMoves, GameData.HorseState hs)
	{
		// extra text
		if (extraMoves > 0)
		{
			PlusMoves.text = "+" + extraMoves.ToString();
		}
		else if (extraMoves < 0)
		{
			PlusMoves.text = extraMoves.ToString();
		}
		else
		{
			PlusMoves.text = "+" + extraMoves.ToString();
		}
		// main text

		if (hs == GameData.HorseState.Healthy)
		{
			TotalMoves.color = HealthyColor;
			PlusMoves.color = HealthyColor;

		}
		else if (hs == GameData.HorseState.Normal)
		{
			TotalMoves.color = NormalColor;
			PlusMoves.color = NormalColor;
		}
		else if (hs == GameData.HorseState.Malnourished)
		{
			TotalMoves.color = MalnColor;
			PlusMoves.color = MalnColor;

		}
		else
		{
			TotalMoves.color = DyingColor;
			PlusMoves.color = DyingColor;
		}
	}

	private void OnChangeMovesEvent(EventData e)
	{
		// "textonly" writes a string straight to the counter and returns. It leaves _currentCount
		// and the blink state as they were.
		if (e.Data.ContainsKey("textonly"))
		{
			CounterText.text = (string)e.Data["count"];
			return;
		}
		if (e.Data.ContainsKey("UsePowerUpEffect"))
		{
			GameObject trail =
					MatchAnimFabrik.InstantiateObjectWithName("BootsTrail_particle", gameObject, true, false);
			Vector3 localObjectPos = trail.transform.localPosition;
			// Starts the trail 170 units below the counter before it follows the spline.
			localObjectPos.y -= 170;
			trail.transform.localPosition = localObjectPos;
			string catName = string.Format("chip_get_{0}", 2);
			List<Vector3> dataSplinePoints = Singleton<GameManager>.Instance.GameData.XMLSplineData[catName];
			MoveSplineAction startPointMove = new MoveSplineAction(trail, dataSplinePoints, localObjectPos, Vector3.zero, 0.5f);
			_actionWorker.AddParalelAction(startPointMove);
			Destroy(trail, 2.5f);
			// The 0.5 s delay matches the spline duration, so the "+20" popup appears as the trail
			// arrives.
			Invoke("PlayPopupAddEffect", 0.5f);
		}

		// The new value comes from the board data, not from the event.
		int count = Singleton<GameManager>.Instance.Player.MatchBoardData.MoveCount;

		// Cancels any running count tween so that two tweens cannot write to the counter in turn.
		LeanTween.cancel(CounterText.gameObject);
		// The duration grows with the distance to travel. Each update truncates the value to an
		// integer and passes it to UpdateCount, so every step between the two values is shown and
		// the blink state is recomputed. Equal values give a zero duration.
		LeanTween.value(CounterText.gameObject, _currentCount, count, CHANGE_SPEED * Mathf.Abs(count - _currentCount)).setOnUpdate((float val) =>
		{
			UpdateCount((int)val);
		});
	}

	private void UpdateCount(int count)
	{
		if (CounterText != null)
		{
			CounterText.text = count.ToString();
			_currentCount = count;

			// Zero, negative and values above 10 switch blinking off.
			if (count <= MIN_MOVES_TO_START_SHAKE && count > 0)
			{
				_updateBlinkShake = true;
				_shakeStrength = (MIN_MOVES_TO_START_SHAKE + 1 - count) * 0.3f;
			}
			else
			{
				_updateBlinkShake = false;
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		_actionWorker.UpdateActions(Time.deltaTime);
		if (_updateBlinkShake == true)
		{
			_blickTimer += Time.deltaTime;
			if (_blickTimer >= 2f)
			{
				// Flashes from white to red in 0.4 s and back in 0.4 s, so one 0.8 s flash fits
				// inside each 2 s cycle.
				LeanTween.value(gameObject, Color.white, Color.red, 0.4f).setOnUpdateColor((Color val) =>
				{
					this.MovesText.color = val;
					this.CounterText.color = val;
				}).setOnComplete(() =>
				{
					LeanTween.value(gameObject, Color.red, Color.white, 0.4f).setOnUpdateColor((Color val) =>
					{
						this.MovesText.color = val;
						this.CounterText.color = val;
					});
				});

				_blickTimer = 0;
			}

			// Takes a new offset every frame: x in [-strength, 0] and y in [-strength, strength].
			// At 5 moves the strength is 1.8.
			BackImage.transform.localPosition = _startShakePos + new Vector3(UnityEngine.Random.Range(-_shakeStrength, 0f),
																			 UnityEngine.Random.Range(-_shakeStrength, _shakeStrength));
		}
	}

	/// <summary>
	/// Takes the starting alpha from the first Graphic on the object itself, not its children. It
	/// then tweens the alpha of every Graphic there to toAlpha. If the object has no Graphic,
	/// nothing happens.
	/// </summary>
	private void FadeToGameObject(GameObject obj, float toAlpha)
	{
		Component[] objs = obj.GetComponents(typeof(Graphic));
		if (objs.Length > 0)
		{
			float fromAlpha = ((Graphic)objs[0]).color.a;
			LeanTween.value(obj, fromAlpha, toAlpha, SHOW_HIDE_SPEED).setOnUpdate((float val) =>
			{
				foreach (Graphic image in objs)
				{
					Color color = image.color;
					color.a = val;
					image.color = color;
				}
			});
		}
	}

	//Morningstar counter
	private void OnMorningstarCounterShowEvent(EventData e)
	{
		// Show fades the move counter and its label out and the morningstar counter and icon in.
		// Hide does the reverse.
		FadeToGameObject(this.CounterText.gameObject, 0f);
		FadeToGameObject(_textLabel, 0f);
		FadeToGameObject(_morningstarCounter, 1f);
		FadeToGameObject(_morningstarIcon, 1f);
	}

	private void OnMorningstarCounterHideEvent(EventData e)
	{
		FadeToGameObject(this.CounterText.gameObject, 1f);
		FadeToGameObject(_textLabel, 1f);
		FadeToGameObject(_morningstarCounter, 0f);
		FadeToGameObject(_morningstarIcon, 0f);
	}

	private void OnMorningstarCounterUpdateEvent(EventData e)
	{
		// Any value type is accepted, because it is turned into text with ToString.
		_morningstarCounter.GetComponent<Text>().text = e.Data["count"].ToString();
	}

	void OnOpenFormNeededEvent(EventData e)
	{
	}

	void OnEnable()
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable means a disabled counter receives
		// no events and is not kept in the static event lists.
		EventManager.OnChangeMovesEvent += OnChangeMovesEvent;
		EventManager.OnPowerUpUsedEvent += OnPowerUpUsedEvent;
		EventManager.OnMorningstarCounterShowEvent += OnMorningstarCounterShowEvent;
		EventManager.OnMorningstarCounterHideEvent += OnMorningstarCounterHideEvent;
		EventManager.OnMorningstarCounterUpdateEvent += OnMorningstarCounterUpdateEvent;

		EventManager.OnOpenFormNeededEvent += OnOpenFormNeededEvent;
	}

	void OnDisable()
	{
		EventManager.OnChangeMovesEvent -= OnChangeMovesEvent;
		EventManager.OnPowerUpUsedEvent -= OnPowerUpUsedEvent;
		EventManager.OnMorningstarCounterShowEvent -= OnMorningstarCounterShowEvent;
		EventManager.OnMorningstarCounterHideEvent -= OnMorningstarCounterHideEvent;
		EventManager.OnMorningstarCounterUpdateEvent -= OnMorningstarCounterUpdateEvent;

		EventManager.OnOpenFormNeededEvent -= OnOpenFormNeededEvent;
	}
}
