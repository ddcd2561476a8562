/*
 * Tracks a five-chip target sequence that the player fills by making matches, lighting one slot
 * per matching chip and giving a random resource reward when all five are hit. Start builds hidden
 * chip objects only to borrow their sprites, creates the slots, and rolls the first sequence.
 * OnMatchEvent receives each swap match, advances Activated through OnMatch, and also counts moves
 * to show tutorials on certain levels. A miss after some progress clears the glows 0.1 s later,
 * and a completed sequence is re-rolled after 1.5 s.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SequenceDock : MonoBehaviour
{
	private const float SLOTS_DX = 58;
	private const int SEQUENCE_LENGTH = 5;

	public List<GameObject> Slots { get; set; }
	public List<int> Sequence { get; set; }
	public int Activated { get; set; }

	public Transform SlotsPlace;
	public GameObject SequenceSlotPrefab;
	public Text SequenceCompleteText;
	public List<AudioClip> MatchSounds;

	private List<GameObject> _chipsSprites;
	void Awake()
	{
		EventManager.OnMatchSwapEvent += OnMatchEvent;
	}

	void OnDestroy()
	{
		EventManager.OnMatchSwapEvent -= OnMatchEvent;
	}

	// Use this for initialization
	void Start()
	{

		_chipsSprites = new List<GameObject>();
		// _chipsSprites[t - 1] holds a hidden object for chip type t, which is read only for its
		// SpriteRenderer sprite.
		for (int i = 1; i <= MatchConsts.MaxChipsCount; i++)
		{
			int chipLevel = Singleton<GameManager>.Instance.Player.ChipUpgrades[i - 1];
			GameObject chip = MatchAnimFabrik.InstantiateChipObject(i, gameObject);
			chip.transform.SetParent(this.gameObject.transform);
			chip.SetActive(false);
			_chipsSprites.Add(chip);
		}

		_movesCounter = 0;
		_movesCounter_11 = 0;

		Slots = new List<GameObject>();

		// Slots are created for i from 4 down to 0 at y = -i * 58, so Slots[0] sits lowest at
		// -232, Slots[4] sits at 0, and Slots[0] is the first to be matched.
		for (int i = 4; i >= 0; i--)
		{
			GameObject slot = Instantiate(SequenceSlotPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			slot.transform.SetParent(SlotsPlace, false);
			slot.transform.localPosition = new Vector3(0, -i * SLOTS_DX, 0);
			slot.gameObject.name = i.ToString();
			Slots.Add(slot);
		}

		Sequence = new List<int>();

		SequenceCompleteText.CrossFadeAlpha(0, 0, false);

		InitSequence(false);

		ReInit();

	}

	private void InitSequence(bool animated = true)
	{
		Sequence.Clear();

		float delay = 0;
		for (int i = 0; i < Slots.Count; i++)
		{
			// Random.Range with ints excludes its maximum, so each slot gets a type from 1 to
			// MaxChipsCount, and repeats are allowed.
			int rand = Random.Range(1, MatchConsts.MaxChipsCount + 1);
			Sequence.Add(rand);
			Slots[i].transform.Find("Icon").GetComponent<Image>().sprite = _chipsSprites[rand - 1].GetComponent<SpriteRenderer>().sprite;
			Slots[i].transform.Find("BackGlow").GetComponent<Image>().CrossFadeAlpha(0, animated ? .2f : 0, false);

			Vector3 startPosition = Slots[i].transform.localPosition;
			LeanTween.moveLocal(Slots[i], startPosition, .2f).setDelay(delay);
			delay += .1f;
		}

		Activated = 0;
	}

	// Update is called once per frame
	void Update()
	{
		// Pressing S feeds the expected chip as a match, advancing one step per press.
		if (Activated < Sequence.Count && Input.GetKeyDown(KeyCode.S))
		{
			OnMatch(Sequence[Activated], Sequence[Activated]);
		}
	}

	private void OnMatch(int chipTypeA, int chipTypeB)
	{
		if (Activated >= Sequence.Count) // Завершено игнорим последующие матчи
		{
			return;
		}

		// Either chip of the swapped pair may match the expected type.
		if (Sequence[Activated] == chipTypeA || Sequence[Activated] == chipTypeB)
		{
			AddGlowToSlot(Activated);

			Activated++;
			// Completion is checked against SEQUENCE_LENGTH, while the guard above uses
			// Sequence.Count; both are 5 with the slots built in Start.
			if (Activated == SEQUENCE_LENGTH)
			{
				MusicManager.playSound("sequence_complete");
				GiveReward();
				SequenceCompleteText.CrossFadeAlpha(1, 0.25f, false);
				GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Effects/SequenceCompleteEffect"));
				go.transform.parent = transform;
				go.transform.localPosition = new Vector3(0, 0, -1);
				go.transform.SetAsLastSibling();
				go.transform.localScale = new Vector3(1,1,1);
				Destroy(go, 4f);

				LeanTween.delayedCall(1.5f, () =>
				{
					InitSequence();
				});

				Invoke("HideText", 1.8f);
			}
		}
		else
		{
			// A wrong chip with no progress does nothing; otherwise the reset is delayed by 0.1 s
			// through Invoke.
			if (Activated >= 1) // do not reset empty sequence
				Invoke("ResetSequence", .1f);
		}
	}

	private void HideText()
	{
		SequenceCompleteText.CrossFadeAlpha(0, 0.25f, false);
	}

	private void ResetSequence()
	{
		Activated = 0;
		for (int i = 0; i < Slots.Count; i++)
		{
			Slots[i].transform.Find("BackGlow").GetComponent<Image>().CrossFadeAlpha(0, .2f, false);
		}
	}

	private void GiveReward()
	{
		// prize_type is 0, 1 or 2 and is later cast to ResourceType; the amount runs from
		// SEQUENCE_REWARD_MIN to SEQUENCE_REWARD_MAX inclusive because of the + 1 on the int Range
		// bound.
		int prize_type = Random.Range(0, 3);

		int prize_amount = GetResourceCountForPot();

		GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/match_3_main_menu/SequenceRewardAnim"));
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(0, 0, 0);
		go.GetComponent<SequenceRewardAnim>().ShowAnim(prize_type, prize_amount);
	}

	private void AddGlowToSlot(int iSlot)
	{
		// The sound name uses the one-based slot, from "sequence_match_1" to "sequence_match_5".
		MusicManager.playSound("sequence_match_" + (iSlot + 1));
		Slots[iSlot].transform.Find("BackGlow").GetComponent<Image>().CrossFadeAlpha(1, .2f, false);
	}

	long _movesCounter;
	long _movesCounter_11;
	void OnMatchEvent(EventData e)
	{
		// _movesCounter counts every match event, while _movesCounter_11 counts only those made
		// while ActiveArea is 1. Level 2 shows tutorial "4" at the 10th event, and level 4 shows
		// "11" at the 10th event in area 1, each only if not already shown; level 3 raises
		// OnNeedTutor8Event at the 5th event.
		_movesCounter++;
		if (Singleton<GameManager>.Instance.Settings.User.MatchBoardData.ActiveArea == 1)
			_movesCounter_11++;

		int typeA = (int)e.Data["typeA"];
		int typeB = (int)e.Data["typeB"];
		OnMatch(typeA, typeB);

		int curLevel = Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber;
		if (curLevel == 2)
		{
			if(_movesCounter == 10 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("4"))
			{
				Singleton<GameManager>.Instance.ShowTutorial("4");
			}
		}
		else if (curLevel == 4)
		{
			if(_movesCounter_11 == 10 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("11"))
			{
				Singleton<GameManager>.Instance.ShowTutorial("11");
			}
		}

		if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 3 && _movesCounter == 5)
		{
			var ee = new EventData("OnNeedTutor8Event");
			Singleton<GameManager>.Instance.EventManager.CallOnNeedTutor8Event(ee);
		}
	}

	int GetResourceCountForPot()
	{
		return Random.Range(Consts.SEQUENCE_REWARD_MIN, Consts.SEQUENCE_REWARD_MAX + 1);
	}

	public void ReInit()
	{
		transform.Find("CompleteText").GetComponent<Text>().text = Localer.GetText("SequenceComplete");
	}
}
