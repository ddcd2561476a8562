/*
 * Plays a dialogue of GameData.XMLdialogsData over the map: each speech shows its speaker (a
 * Character, found among the viewer's children by name or made from "Prefabs/Dialogues/" +
 * speaker) with the speech's portrait and side (one on the right mirrored), and its localised text
 * ("DIALOG_text") in the speaker's bubble, with its voice from "Sounds/Dialogs/DIALOG_text". A
 * click (or, with auto dialogues on, the end of the voice) goes to the next speech. The map hears
 * MVT_DialogsStarted with the dialogue's name when it begins (its strategies queue the quests the
 * dialogue offers) and MVT_DialogsEnded (with the last speech's "add" marker) when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a dialogue as a loop over _currentSpeech. ShowDialog resets the state and calls
/// ShowNextSpeech, which moves to the next speech, shows its speaker and starts PlayVoice.
/// PlayVoice opens clicks once the voice starts. A click, or auto dialogues, calls CompleteSpeech,
/// which schedules ShowNextSpeech again after a short delay. Each coroutine keeps the speech index
/// it was started for and does nothing once _currentSpeech has moved on or the dialogue has ended,
/// so a late voice timer cannot skip a speech. Stepping past the last speech ends the dialogue.
/// </summary>
public class DialogsViewer : MonoBehaviour
{
	public const string CHARACTERS_PREFABS_PATH = "Prefabs/Dialogues/";

	/// <summary>
	/// Characters by m_name, or by object name when m_name is empty; Awake fills it from the
	/// children, inactive ones too, and GetCharacter adds characters made from prefabs.
	/// </summary>
	private readonly Dictionary<string, Character> _characters = new Dictionary<string, Character>();
	private List<Speech> _speeches;
	private string _dialogName = string.Empty;
	private int _currentSpeech = -1;
	private bool _isShowing = false;
	/// <summary>
	/// Stays false until the voice starts and turns false again in CompleteSpeech, so each speech
	/// is completed only once, whether by click or by auto dialogues.
	/// </summary>
	private bool _canClick = false;
	private Character _speaker;
	private AudioSource _aSource;

	public bool IsShowing()
	{
		return _isShowing;
	}

	void Awake()
	{
		_aSource = GetComponent<AudioSource>();
		if (_aSource == null)
		{
			_aSource = gameObject.AddComponent<AudioSource>();
		}
		foreach (Character c in GetComponentsInChildren<Character>(true))
		{
			string key = string.IsNullOrEmpty(c.m_name) ? c.name : c.m_name;
			_characters[key] = c;
		}
	}

	public void ShowDialog(string dialogName)
	{
		DialogsData dialog;
		if (!Singleton<GameManager>.Instance.GameData.XMLdialogsData.TryGetValue(dialogName, out dialog) || dialog.Speeches.Count == 0)
		{
			Debug.LogWarning("DialogsViewer: no dialog " + dialogName);
			return;
		}

		_dialogName = dialogName;
		_speeches = dialog.Speeches;
		// Starts at -1 so the first ShowNextSpeech moves to speech 0.
		_currentSpeech = -1;
		_isShowing = true;
		_canClick = false;
		gameObject.SetActive(true);

		SetMapValue(MapValueType.MVT_DialogsStarted, _dialogName);
		ShowNextSpeech();
	}

	void Update()
	{
		if (_isShowing && _canClick && Input.GetMouseButtonDown(0))
		{
			CompleteSpeech();
		}
	}

	private void ShowNextSpeech()
	{
		_currentSpeech++;
		_canClick = false;
		if (_currentSpeech >= _speeches.Count)
		{
			EndDialog();
			return;
		}

		Speech speech = _speeches[_currentSpeech];
		Character character = GetCharacter(speech.speaker);
		if (character == null)
		{
			Debug.LogWarning("DialogsViewer: no character " + speech.speaker);
			// A speech whose character cannot be found is skipped after 0.1 s, so the dialogue
			// does not stop there.
			StartCoroutine(WaitAndComplete(_currentSpeech, 0.1f));
			return;
		}

		if (_speaker != null && _speaker != character)
		{
			_speaker.HideCharacter();
		}
		_speaker = character;
		// A negative x scale means the character is mirrored, and it is flipped only when that
		// differs from the wanted side: side "right" with scale x 1 flips, while scale x -1 stays
		// as it is.
		if ((speech.side == "right") != (character.transform.localScale.x < 0))
		{
			character.Flip();
		}

		if (!string.IsNullOrEmpty(speech.portrait))
		{
			character.ChangePortrait(speech.portrait);
		}
		else
		{
			character.ShowCharacter();
		}

		string text = Localer.GetText(_dialogName + "_" + speech.text);
		character.ShowText(text, speech.bubbleSize);
		StartCoroutine(PlayVoice(_currentSpeech));
	}

	private Character GetCharacter(string speaker)
	{
		if (string.IsNullOrEmpty(speaker))
		{
			return null;
		}

		Character character;
		if (_characters.TryGetValue(speaker, out character) && character != null)
		{
			return character;
		}

		// An unknown speaker is loaded from Resources once and cached under its name, so later
		// speeches reuse the same instance.
		Object prefab = Resources.Load(CHARACTERS_PREFABS_PATH + speaker);
		GameObject go = prefab != null ? Instantiate(prefab) as GameObject : null;
		if (go == null)
		{
			return null;
		}
		go.name = speaker;
		go.transform.SetParent(transform, false);
		character = go.GetComponent<Character>();
		if (character == null)
		{
			character = go.AddComponent<Character>();
		}
		character.m_name = speaker;
		character.InitCharacter(string.Empty);
		_characters[speaker] = character;
		return character;
	}

	private IEnumerator PlayVoice(int speech)
	{
		yield return new WaitForSeconds(0.3f);
		if (speech != _currentSpeech || !_isShowing)
		{
			yield break;
		}

		AudioClip clip = Resources.Load("Sounds/Dialogs/" + _dialogName + "_" + _speeches[speech].text) as AudioClip;
		_aSource.volume = Singleton<GameManager>.Instance.Settings.User.VoiceVolume;
		_aSource.clip = clip;
		_aSource.Play();
		_canClick = true;

		// Without a clip, auto dialogues wait 1 second before moving on.
		yield return new WaitForSeconds(clip != null ? clip.length : 1.0f);

		if (Singleton<GameManager>.Instance.Settings.User.AutoDialogs && _canClick && speech == _currentSpeech && _isShowing)
		{
			CompleteSpeech();
		}
	}

	private IEnumerator WaitAndComplete(int speech, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (speech == _currentSpeech && _isShowing)
		{
			CompleteSpeech();
		}
	}

	private void CompleteSpeech()
	{
		_canClick = false;
		_aSource.Stop();
		// When the speaker's HideBubble returns true, the next speech waits 0.3 s instead of 0.1
		// s.
		float delay = 0.1f;
		if (_speaker != null && _speaker.HideBubble())
		{
			delay = 0.3f;
		}
		// Invoke finds the method by its name, so renaming ShowNextSpeech breaks this call without
		// a compile error.
		Invoke("ShowNextSpeech", delay);
	}

	private void EndDialog()
	{
		_isShowing = false;
		_canClick = false;
		foreach (Character c in _characters.Values)
		{
			if (c != null)
			{
				c.HideCharacter();
			}
		}
		_speaker = null;

		// Only the last speech's add value is passed on, and a null value becomes an empty string.
		string marker = _speeches.Count > 0 && _speeches[_speeches.Count - 1].add != null ? _speeches[_speeches.Count - 1].add : string.Empty;
		SetMapValue(MapValueType.MVT_DialogsEnded, marker);
	}

	private static void SetMapValue(MapValueType type, string str)
	{
		// The map is looked for on the main camera; with no camera or no MapScript, the value is
		// dropped.
		if (Camera.main == null)
		{
			return;
		}
		MapScript map = Camera.main.transform.GetComponent<MapScript>();
		if (map != null)
		{
			map.SetMapValue(type, 0, 0f, str, Vector2.zero);
		}
	}
}
