/*
 * Provides one shared pop-up dialog for every prompt. Show sets the title, message, optional
 * embedded content and up to two buttons, then activates the panel. Dismiss hides the content,
 * plays the hide animation and stores a callback that runs when the animation reports its end
 * through OnHideAnimationEnd. Embedded content, such as the rating stars, can send an integer back
 * through OnCustomAction to whoever opened the panel. Because one instance serves all callers,
 * each Show replaces the previous button listeners and custom action.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ModalPanel : MonoBehaviour {
    private static ModalPanel _instance;
    public static ModalPanel instance {
        get {
            // Unity's null check also treats a destroyed object as missing, so a stale reference
            // is looked up again.
            if (!_instance) {
                _instance = FindObjectOfType<ModalPanel>();
                if (!_instance) {
                    Debug.LogError("There needs to be one active ModalPanel script on a GameObject in your scene.");
                }
            }
            return _instance;
        }
    }

    public GameObject panelGameObject;
    public RectTransform popUpTransform;
    public Animator animator;
    public Text titleText;
    public Text messageText;
    private RectTransform contentTransform;
    public Button yesButton;
    public Button noButton;
    
    public UnityAction<ModalPanel, int> customAction;
    private UnityAction<ModalPanel> dismissCallback;

    /// <summary>
    /// Returns the nearest ModalPanel on the object or any of its ancestors, or null when there is
    /// none.
    /// </summary>
    public static ModalPanel getCurrent(GameObject gameObject) {
        Transform transform = gameObject.transform;
        while (transform != null) {
            ModalPanel modal = transform.GetComponentInParent<ModalPanel>();
            if (modal != null) return modal;
            transform = transform.parent;
        }
        return null;
    }

    public void Show(RectTransform contentTransform = null, string title = null, string message = null,
        UnityAction<ModalPanel> yesAction = null,
        UnityAction<ModalPanel> noAction = null,
        UnityAction<ModalPanel, int> customAction = null) {
        // Adjust the size to the normal mode
        popUpTransform.localScale = Vector3.one;

        // Puts the content window on the pop-up
        if (contentTransform != null) {

            this.contentTransform = contentTransform;
            // The content stays parented to the pop-up after Dismiss, which only deactivates it.
            contentTransform.parent = popUpTransform;
            contentTransform.anchoredPosition = Vector2.zero;
            // Keeping the content first in the hierarchy draws it behind the title and message.
            contentTransform.SetAsFirstSibling(); // to put first in hierarchy, else title and message will  be hidden
            contentTransform.gameObject.SetActive(true);
        }

        if (title != null) {
            titleText.gameObject.SetActive(true);
            titleText.text = title;
        } else {
            titleText.gameObject.SetActive(false);
        }

        if (message != null) {
            messageText.gameObject.SetActive(true);
            messageText.text = message;
        } else {
            messageText.gameObject.SetActive(false);
        }

        if (yesAction != null) {
            yesButton.gameObject.SetActive(true);
            // Old listeners are removed so that an earlier dialog's action does not also fire.
            yesButton.onClick.RemoveAllListeners();
            yesButton.onClick.AddListener(() => {
                AudioManager.PlayClick();
                yesAction.Invoke(this);
            });
        } else {
            yesButton.gameObject.SetActive(false);
        }

        if (noAction != null) {
            noButton.gameObject.SetActive(true);
            noButton.onClick.RemoveAllListeners();
            noButton.onClick.AddListener(() => {
                AudioManager.PlayClick();
                noAction.Invoke(this);
            });
        } else {
            noButton.gameObject.SetActive(false);
        }

        // This is replaced even with null, so an earlier caller's custom handler cannot receive
        // later values.
        this.customAction = customAction;

        panelGameObject.SetActive(true);

    }

    public void Dismiss(UnityAction<ModalPanel> callback = null) {
        // Clearing the reference keeps a later dismiss without content from touching this object
        // again.
        if (contentTransform) {
            contentTransform.gameObject.SetActive(false);
            contentTransform = null;
        }

        // A new dismiss replaces any pending callback, and passing null clears it.
        dismissCallback = callback;
        animator.Play("hide");
    }

    public void OnHideAnimationEnd() {
        if (dismissCallback != null) dismissCallback(this);
    }

    public void OnCustomAction(int value) {
        if (customAction != null) customAction(this, value);
    }
}
