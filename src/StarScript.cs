/*
 * One rating star. It forwards its pointer events, with itself as the argument, to the StarsScript
 * above it, and its highlighted property swaps between the empty and full sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StarScript : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {
    public Sprite emptySprite;
    public Sprite fullSprite;

    private StarsScript parent;
    private Image image;

    private bool _highlighted;
    public bool highlighted {
        get {
            return _highlighted;
        }
        set {
            // The assignment stores the flag and also picks the sprite.
            image.sprite = (_highlighted = value) ? fullSprite : emptySprite;
        }
    }

    private void Awake() {
        parent = GetComponentInParent<StarsScript>();
        image = GetComponent<Image>();
        image.sprite = emptySprite;
    }

    public void OnPointerEnter(PointerEventData e) {
        parent.OnPointerEnter(this);
    }

    public void OnPointerDown(PointerEventData e) {
        parent.OnPointerDown(this);
    }

    public void OnPointerUp(PointerEventData e) {
        parent.OnPointerUp(this);
    }

    public void OnPointerExit(PointerEventData e) {
        parent.OnPointerExit(this);
    }
}
