/*
 * Controls a dialogue character: a list of portrait images of which at most one is visible at a
 * time, swapped by cross-fading alpha, plus one speech bubble created on first use under a
 * "BubblePlace" child. InitCharacter must run first to find that anchor; it records the starting
 * portrait but leaves every portrait hidden. Flip mirrors the character and any bubble and stores
 * the state, so a bubble created later starts mirrored too.
 */
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour {
    public const float CHANGE_SPEED = 0.3f;
    public GameObject m_SmallBubblePrefab;
    public GameObject m_BigBubblePrefab;
    public GameObject m_TripleDotsPrefab;
    public List<UnityEngine.UI.Image> m_Portraits = new List<UnityEngine.UI.Image>();
    public List<GameObject> m_AwailableBubbles = new List<GameObject>();
    public List<string> m_PortraitsNames = new List<string>();
    protected int m_currentPortraitId;
    public UnityEngine.Vector2 m_dXdY = new UnityEngine.Vector2(0, 0);
    public Transform m_bubblePlace;
    public string m_name = string.Empty;
    protected DialogBubble m_Bubble;
    protected bool m_fliped;

    public void InitCharacter(string portrait) {
        m_bubblePlace = transform.Find("BubblePlace");
        SetPortraitForce(portrait, true);
    }
    /// <summary>
    /// Linear search over portrait names; returns -1 when no name matches.
    /// </summary>
    public int GetIdByName(string name) {
        for (int i = 0; i < m_PortraitsNames.Count; i++) {
            if (m_PortraitsNames[i] == name)
                return i;
        }
        return -1;
    }
    /// <summary>
    /// Hides every portrait instantly and, unless hide is set, shows the chosen one; the id must
    /// then be a valid index.
    /// </summary>
    public void SetPortraitForce(int id, bool hide) {
        m_currentPortraitId = id;
        for (int i = 0; i < m_Portraits.Count; i++) {
            m_Portraits[i].CrossFadeAlpha(0, 0, false);
        }
        if (!hide)
            m_Portraits[m_currentPortraitId].CrossFadeAlpha(1, 0, false);
    }
    public void SetPortraitForce(string name, bool hide) {
        var id = GetIdByName(name);
        SetPortraitForce(id, hide);
    }

    /// <summary>
    /// Negating the x scale mirrors the character; the z scale is reset to 1.
    /// </summary>
    public void Flip() {
        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, 1);
        if (m_Bubble != null)
            m_Bubble.Flip();
        m_fliped = !m_fliped;
    }
    /// <summary>
    /// A negative id is skipped on both sides, so -1 fades the current portrait out and leaves none
    /// shown.
    /// </summary>
    public void ChangePortrait(int id) {
        if (m_currentPortraitId >= 0)
            m_Portraits[m_currentPortraitId].CrossFadeAlpha(0, CHANGE_SPEED, false);
        m_currentPortraitId = id;
        if (m_currentPortraitId >= 0)
            m_Portraits[m_currentPortraitId].CrossFadeAlpha(1, CHANGE_SPEED, false);
    }
    public void ChangePortrait(string name) {
        var id = GetIdByName(name);
        ChangePortrait(id);
    }
    public void HideCharacterForce() {
        for (int i = 0; i < m_Portraits.Count; i++) {
            m_Portraits[i].CrossFadeAlpha(0, 0, false);
        }

        if (m_Bubble != null)
            m_Bubble.HideBubbleForce();
    }
    public void HideCharacter() {
        for (int i = 0; i < m_Portraits.Count; i++) {
            m_Portraits[i].CrossFadeAlpha(0, CHANGE_SPEED, false);
        }

        if (m_Bubble != null)
            m_Bubble.HideBubble();
    }
    /// <summary>
    /// Returns true only when a bubble existed and was showing, and so was hidden.
    /// </summary>
    public bool HideBubble() {
        if (m_Bubble != null) {
            if (m_Bubble.IsShowing()) {
                m_Bubble.HideBubble();
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Needs a valid current portrait id, since it indexes the list directly.
    /// </summary>
    public void ShowCharacter() {
        m_Portraits[m_currentPortraitId].CrossFadeAlpha(1, CHANGE_SPEED, false);
    }

    /// <summary>
    /// Only one bubble is ever made; later calls return early. bubbleSize only names the object,
    /// and the big bubble prefab is always used. A flipped character mirrors the bubble before it
    /// is parented.
    /// </summary>
    protected void CreateBubble(string bubbleSize) {
        if (m_Bubble != null)
            return;
        GameObject newBubble = null;
        newBubble = GameObject.Instantiate(m_BigBubblePrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;

        newBubble.name = bubbleSize;

        m_Bubble = newBubble.GetComponent<DialogBubble>();

        m_Bubble.InitBubble();

        if (m_fliped)
            m_Bubble.Flip();

        newBubble.transform.SetParent(m_bubblePlace, false);
        newBubble.transform.localScale = new Vector3(1, 1, 1);
        newBubble.transform.localPosition = new Vector3(0, 0, 0);

        // Moving the anchor last makes the bubble draw above the portraits.
        m_bubblePlace.SetAsLastSibling();
    }

    public bool IsBubbleShowing() {
        if (m_Bubble == null)
            return false;
        return m_Bubble.IsShowing();
    }

    /// <summary>
    /// The bubble's text coroutine runs on this character, so it stops if this component is
    /// disabled.
    /// </summary>
    public void ShowText(string realText, string bubbleSize) {
        CreateBubble(bubbleSize);
        StartCoroutine(m_Bubble.ShowText(realText));
    }
}
