/*
 * Drives the challenge-level dialog panel that shows the move budget and the moves remaining.
 * Awake decides once, from the current scene, whether the component is active, and only then
 * subscribes; OnDestroy unsubscribes under the same flag. Start polls until the board data is
 * initialized and then fills both texts. Later "show" commands fade the panel in and may queue
 * tutorials, and "update" commands refresh the remaining count.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AmadeusChellenge : MonoBehaviour {

    public CanvasGroup CanvasGroup;
    public Text BubbleText;
    public Text MovesText;
    private bool _enabled;
    
    void Awake() {
        _enabled = Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3_CHALLANGE;
        if (_enabled) {
            EventManager.OnEventToAmadeusDialog += OnEventToAmadeusDialog;
        }
    }

    void OnDestroy() {
        if (_enabled) {
            EventManager.OnEventToAmadeusDialog -= OnEventToAmadeusDialog;
        }
    }

    private void OnEventToAmadeusDialog(EventData e) {
        // The cast expects a string under "command"; any command other than "show" or "update" is
        // ignored.
        var command = (string)e.Data["command"];
        if (command == "show") {
            MatchHelperTools.FadeInCanvasGroup(CanvasGroup, 0.5f);

            if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("22") &&
                Singleton<GameManager>.Instance.Player.MatchBoardData.LevelType == LevelType.Challenge) {
                Singleton<GameManager>.Instance.ShowTutorialDelayed("22", 0.5f, false);
            }

            if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("7") && Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == 9) {
                Singleton<GameManager>.Instance.ShowTutorialDelayed("7", 0.6f, false);
            }
        } else if (command == "update") {
            var movesLeft = Singleton<GameManager>.Instance.Player.MatchBoardData.FewestMoves;
            movesLeft -= Singleton<GameManager>.Instance.Player.MatchBoardData.MovesUsed;
            // The clamp keeps the count from going negative: with FewestMoves 12 and MovesUsed 15
            // the text shows 0, not -3.
            movesLeft = Mathf.Max(0, movesLeft);
            MovesText.text = string.Format(Localer.GetText("AmadeusChallengeRemeining"), movesLeft);
        }
    }

    private void TryInit() {
        if (Singleton<GameManager>.Instance.Player.MatchBoardData != null &&
            Singleton<GameManager>.Instance.Player.MatchBoardData.Initialized) {
            Init();
        } else {
            // Retries by method name every 0.5 s until the board data exists and is initialized.
            Invoke("TryInit", 0.5f);
        }
    }

    private void Init() {
        if (_enabled) {
            var moves = Singleton<GameManager>.Instance.Player.MatchBoardData.FewestMoves;
            // Starts invisible so the panel appears only when a "show" command fades it in.
            CanvasGroup.alpha = 0f;
            BubbleText.text = string.Format(Localer.GetText("AmadeusChallenge"), moves);
            MovesText.text = string.Format(Localer.GetText("AmadeusChallengeRemeining"), moves); 
        }
    }

    void Start() {
        TryInit();
    }
}
