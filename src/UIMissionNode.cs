/*
 * Holds the UI references for one mission node, its ID and a node state, which default to -1 and
 * 20.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMissionNode : MonoBehaviour {
    public RectTransform rect;
    public int           ID = -1;
    public Image         iconNew;
    public Image         iconNode;
    public Image         iconRank;
    public Image         efxHilight;
    public UIButtonEvent button;

    // properties
    [HideInInspector] public int nodeState = 20;

    public UIMissionNode() {
    }
}
