/*
 * Destroys its object in Start unless the current level is a cave level. Otherwise it stays
 * subscribed to the final-cave-animation event until OnDestroy removes the handler.
 */
using UnityEngine;

public class Lantern : MonoBehaviour {
    GameObject _lanternFader;

    // Use this for initialization
    void Awake()
    {
        EventManager.OnPlayFinalCaveAnimation += OnPlayFinalCaveAnimation;
    }

    void OnDestroy()
    {
        EventManager.OnPlayFinalCaveAnimation -= OnPlayFinalCaveAnimation;
    }

    void Start () {
        _lanternFader = null;
        if (GameManager.Instance.Player.MatchBoardData.LevelType != LevelType.Cave)
        {
            Destroy(this.gameObject);
        }
    }

    void OnPlayFinalCaveAnimation(EventData e)
    {
      
    }
}
