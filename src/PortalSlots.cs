/*
 * Places gem sprites in the first child-free slot, either flying in from a board cell or appearing
 * in place when restored from a load.
 */
using System.Collections.Generic;
using UnityEngine;

public class PortalSlots : MonoBehaviour
{
    public List<GameObject> Slots = new List<GameObject>();

    GameObject GetFreeSlot()
    {
        foreach (GameObject s in Slots)
        {
            // A slot is free while it has no children, so each attached gem fills its slot.
            if(s.transform.childCount == 0)
            {
                return s;
            }
        }

        return null;
    }

    public void AttachGem(MatchBoard board, Cell gemCell)
    {
        GameObject slot = GetFreeSlot();
        GameObject go = MatchAnimFabrik.InstantiateChipObject(gemCell.ChipType, slot);
        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
        sr.sortingLayerName = "Obstacles_2";
        sr.sortingOrder = 20000;

        Vector3 source = gemCell.gameObject.transform.position;
        Vector3 dest = slot.transform.position;
        // The gem starts at its board position by using the world offset as its local position,
        // which matches only while the slot has unit scale and no rotation.
        Vector3 localPos = source - dest;
        go.transform.localPosition = localPos;

        LeanTween.moveLocal(go, new Vector3(-0.01f, 0.03f, 0), 1f).setEase(LeanTweenType.easeInBack);
        LeanTween.scale(go, new Vector3(0.6f, 0.6f, 0), 1);
    }

    public void AttachGemFromLoad(MatchBoard board, int gemType)
    {
        GameObject slot = GetFreeSlot();
        GameObject go = MatchAnimFabrik.InstantiateChipObject(gemType, slot);
        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
        sr.sortingLayerName = "Obstacles_2";
        sr.sortingOrder = 20000;

        // Uses the end values of AttachGem's tweens, so loaded gems sit exactly where animated
        // ones finish.
        go.transform.localPosition = new Vector3(-0.01f, 0.03f, 0);
        go.transform.localScale = new Vector3(0.6f, 0.6f, 0);
    }
}
