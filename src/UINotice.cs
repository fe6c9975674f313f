/*
 * Shows one shared modal notice with a title, a body and up to three buttons. The static Open
 * creates the notice prefab under the given canvas on first use and reuses it afterwards. It fills
 * the texts and button states, brings the notice to the front, and starts a coroutine that asks
 * UIX.groupNotice to show the group once a short real-time delay has passed. Update advances that
 * group's fade each frame and slides the panel along with it. A button press sends the matching
 * callback message once and toggles the group off.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UINotice : MonoBehaviour {

    public static UINotice main;

    public CanvasGroup         group;
    public RectTransform       panelTransform;
    public AnimationCurve      groupFadeCurve;
    public Text                textTitle;
    public Text                textContent;

    private  bool              selected = false;

    // properties
    [HideInInspector] public Component callbackComponent;
    [HideInInspector] public string[]  callbackMethods;
    [HideInInspector] public object[]  callbackObjects;
    public Button[]                    button;
    public Text[]                      buttonText;

    private float startTime = 0.0f;
    private float TimeLastFrame = 0.0f;

    // methods
    public static void Open(Canvas canvas, string title, string content, Component nCallbackComponent) {
        // The default layout shows only the first button, labelled OK, with an empty method name
        // and a null argument.
        Open(canvas, title, content, nCallbackComponent, new bool[] {true, false, false}, new string[] {"OK", string.Empty, string.Empty}, new string[] {string.Empty, string.Empty, string.Empty}, new object[] {null, null, null});
    }

    /// <summary>
    /// The four arrays are read by button index 0 to 2, so each must hold at least three entries.
    /// </summary>
    public static void Open(Canvas canvas, string title, string content, Component nCallbackComponent, bool[] nButtonFlags, string[] nButtonLabels, string[] nCallbackMethods, object[] nCallbackObjects) {
        if(main == null) {
            GameObject            instantiateObject = Instantiate<GameObject>(Resources.Load<GameObject>("GUI/Prefabs/objUIGroup_Notice"));

            // root
            instantiateObject.name = "Group - Notice";
            instantiateObject.transform.SetParent(canvas.transform);
            instantiateObject.transform.localPosition = Vector3.zero;
            instantiateObject.transform.localScale    = Vector3.one;

            main = instantiateObject.GetComponent<UINotice>();
        }
        UIX.groupNotice.initial(main.group, false);
        main.textTitle.text   = title;
        main.textContent.text = content;

        // Clearing the flag lets the reused notice accept a press again, because buttonEvent
        // ignores presses once it is set.
        main.selected              = false;
        main.callbackComponent     = nCallbackComponent;
        main.callbackMethods       = nCallbackMethods;
        main.callbackObjects       = nCallbackObjects;

        main.button[0].gameObject.SetActive(nButtonFlags[0]);
        main.button[1].gameObject.SetActive(nButtonFlags[1]);
        main.button[2].gameObject.SetActive(nButtonFlags[2]);

        main.buttonText[0].text = nButtonLabels[0];
        main.buttonText[1].text = nButtonLabels[1];
        main.buttonText[2].text = nButtonLabels[2];

        // set as last sibling
        main.transform.SetAsLastSibling();

        // open
        main.StartCoroutine(main.Open());
    }

    /// <summary>
    /// Uses unscaled real time, so the delay still elapses when Time.timeScale is zero. The group
    /// is shown once more than 0.125 s have passed.
    /// </summary>
    IEnumerator Open() {
        startTime = Time.realtimeSinceStartup;
        while(true) {
            yield return new WaitForEndOfFrame();
            if(Time.realtimeSinceStartup - startTime > 0.125f) {
                UIX.groupNotice.toggle(true);
                break;
            }
        }
    }

    void OnEnabled() {
        TimeLastFrame = 0.0f;
    }

    void Update() {
        // While the timestamp is still zero, as it is on the first Update, the fade step is
        // skipped, so update only ever receives a real frame interval.
        if(TimeLastFrame > 0.0f) {
            UIX.groupNotice.update(groupFadeCurve, 3.2f, Time.realtimeSinceStartup - TimeLastFrame);
            // For example, a panel 200 units tall sits at y -100 when the curve gives 0 and
            // reaches y 0 when it gives 1.
            panelTransform.anchoredPosition = new Vector2(0.0f, Mathf.Lerp(-(panelTransform.sizeDelta.y * 0.5f), 0.0f, groupFadeCurve.Evaluate(UIX.groupNotice.fade.x)));
        }
        TimeLastFrame = Time.realtimeSinceStartup;
    }

    public void buttonEvent(int index) {
        if(!selected) {
            selected = true;
            // The flag lets only the first press count. DontRequireReceiver means a missing
            // receiver method raises no error.
            callbackComponent.SendMessage(callbackMethods[index], callbackObjects[index], SendMessageOptions.DontRequireReceiver);

            UIX.groupNotice.toggle(false);
        }
    }
}
