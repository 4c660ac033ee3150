/*
 * Lets a child of a ModalPanel end the hide animation: it deactivates itself and forwards the
 * event to the parent panel.
 */
using UnityEngine;

public class ModalNestedPanel : MonoBehaviour {
    private ModalPanel modalPanel;

    private void Awake() {
        modalPanel = transform.parent.gameObject.GetComponent<ModalPanel>();
    }

    public void OnHideAnimationEnd() {
        gameObject.SetActive(false);
        modalPanel.OnHideAnimationEnd();
    }
}
