/*
 * Turns a horizontal ScrollRect into a snapping carousel. Awake lays out the content's children
 * side by side and records, for each one, the content x position that centres it. After a drag, a
 * short lerp snaps to the item nearest the projected stop, and arrow keys, Return or a joystick
 * button work through IKeyListener. The centred item is the selection: its caption is copied to
 * selectButton and its Select runs on selection. Each item must carry a SelectableScript.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectScript : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IKeyListener {
    public float gap;
    public float scrollDuration = 0.25f;
    public bool inverseOrder;
    public GameObject selectButton;

    private Text selectButtonCaption;

    private ScrollRect scroll;
    private RectTransform[] items;
    private float[] positions;

    private bool scrolling;
    private float startTime;
    private float startPosition;
    private float targetPosition;

    private void Awake() {
        scroll = GetComponent<ScrollRect>();

        // With a viewport width of 400, the offset is 200. Items 100 and 200 wide with a gap of 20
        // get centres at 200 and 370, stored positions 0 and -170, and a content width of 570.
        Vector2 sizeDelta = ((RectTransform)scroll.transform).rect.size;
        float offset = sizeDelta.x / 2;
        float itemPosition = offset;
        float widthCurrent = 0;
        int itemsLength = scroll.content.childCount;

        items = new RectTransform[itemsLength];
        positions = new float[itemsLength];

        for (int i = 0; i < itemsLength; i++) {
            // With inverseOrder the last child comes first, so items and positions are always
            // indexed in on-screen order.
            int index = inverseOrder ? itemsLength - i - 1 : i;
            items[i] = (RectTransform) scroll.content.GetChild(index);

            float widthNext = items[i].rect.width;

            // The distance between centres is half the previous width, plus half this width, plus
            // the gap.
            if (i > 0) {
                widthCurrent += widthNext / 2;
                itemPosition += widthCurrent + gap;
            }
            items[i].anchoredPosition = new Vector2(itemPosition, items[i].anchoredPosition.y);
            // Moving the content left by the item's distance from the first centre puts the item
            // in the middle of the viewport.
            positions[i] = -(itemPosition - offset);

            widthCurrent = widthNext / 2;
        }

        // Half a viewport of space after the last item lets it be centred too.
        scroll.content.sizeDelta = new Vector2(itemPosition + offset, sizeDelta.y);

        selectButtonCaption = selectButton.GetComponent<Text>();
    }

    /// <summary>
    /// Jumps instantly to the matching item. An identifier with no match leaves the position as it
    /// is and only refreshes the caption.
    /// </summary>
    public void ScrollTo(String identifier) {
        for (int i = 0; i < items.Length; ++i) {
            if (items[i].GetComponent<SelectableScript>().identifier == identifier) {
                scrollPosition = positions[i];
                break;
            }
        }
        // The menu scrolls here whenever it shows the panel, so the caption is fresh after a purchase too.
        OnScroll(scroll.content.anchoredPosition);
    }

    public void OnBeginDrag(PointerEventData data) {
        // Cancels any running snap so the drag takes over.
        scrolling = false;
    }

    public void OnEndDrag(PointerEventData data) {
        // Projects the stop by adding half the horizontal velocity: at -100 moving at -300, it
        // snaps to the item nearest -250.
        ScrollTo(nearest(scrollPosition + scroll.velocity.x / 2));
    }

    /// <summary>
    /// Ignores its argument; the caption always comes from the item nearest the centre.
    /// </summary>
    public void OnScroll(Vector2 value) {
        selectButtonCaption.text = GetSelected().ButtonCaptionText();
    }

    private void ScrollTo(int index) {
        startTime = Time.timeSinceLevelLoad;
        startPosition = scrollPosition;
        targetPosition = positions[index];
        scrolling = true;
        // Zeroing velocity stops the ScrollRect's inertia from fighting the lerp.
        scroll.velocity = Vector2.zero;
    }

    private void Update() {
        if (scrolling) {
            float time = Time.timeSinceLevelLoad - startTime;
            // Lerp clamps its fraction at 1, so the frame that ends the animation lands exactly on
            // the target.
            scrollPosition = Mathf.Lerp(startPosition, targetPosition, time / scrollDuration);
            scrolling = time < scrollDuration;
        }
    }

    /// <summary>
    /// Keys are ignored during a snap. Arrow keys are claimed even at either end, so Right on the
    /// last item does nothing but still ends MenuScript's search.
    /// </summary>
    public bool OnKeyDown() {
        if (!scrolling) {
            int current = nearest(scroll.content.anchoredPosition.x);

            if (Input.GetKeyDown(KeyCode.RightArrow)) {
                if (current < positions.Length - 1) {
                    ScrollTo(current + 1);
                }
                return true;
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow)) {
                if (current > 0) {
                    ScrollTo(current - 1);
                }
                return true;
            }

            if ( Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown( KeyCode.JoystickButton0 ) ) {
                Select();
                return true;
            }
        }
        return false;
    }

    private float scrollPosition {
        get {
            return scroll.content.anchoredPosition.x;
        }
        set {
            scroll.content.anchoredPosition = new Vector2(value, scroll.content.anchoredPosition.y);
        }
    }

    /// <summary>
    /// Strict comparison keeps the lower index on ties, and an empty carousel returns 0.
    /// </summary>
    private int nearest(float x) {
        float distance = Mathf.Infinity;
        int result = 0;
        for (int i = 0; i < positions.Length; i ++ ) {
            float d = Mathf.Abs(positions[i] - x);
            if (d < distance) {
                distance = d;
                result = i;
            }
        }
        return result;
    }

    public SelectableScript GetSelected() {
        return items[nearest(scroll.content.anchoredPosition.x)].GetComponent<SelectableScript>();
    }

    public void Select() {
        GetSelected().Select();
    }
}
