/*
 * Fills each listed Text component with localized text when the component starts. For every
 * element, it loads the localizer for the element's group through ClientManager and sets the text
 * to that localizer's entry for the element's tag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UILocalize : MonoBehaviour {
    [System.Serializable] public class UILocalizeElement {
        public Text       uiText;
        public string     group = string.Empty;
        public string     tag   = string.Empty;
    }
    public List<UILocalizeElement> uiLocalizeElement = new List<UILocalizeElement>();

    public UILocalize() {
    }

    void Start() {
        initialize();
    }

    public void initialize() {
        LocalizeManager localizeManager;

        for(int index=0; index<uiLocalizeElement.Count; index++) {
            // The localizer is fetched per element, so elements in one list may draw on different
            // groups.
            localizeManager = ClientManager.loadLocalize(uiLocalizeElement[index].group);
            uiLocalizeElement[index].uiText.text = localizeManager.getText(uiLocalizeElement[index].tag);
        }
    }
}
