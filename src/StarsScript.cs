/*
 * Combines StarScript children into one rating. Hovering or pressing a star fills it and the stars
 * before it, and sets rate to its 1-based position. Releasing while still over a star sends rate
 * to the panel once, after which done locks input. For example, touching the third star gives a
 * rating of 3.
 */
using UnityEngine;

public class StarsScript : MonoBehaviour {
    public RateStarsPanel parentPanel;

    private StarScript[] stars;
    private bool entered;

    private void Awake() {
        stars = new StarScript[transform.childCount];
        for (int i = 0; i < stars.Length; ++i) {
            stars[i] = transform.GetChild(i).GetComponent<StarScript>();
        }
    }


    public void OnPointerEnter(StarScript star) {
        OnPointerDown(star);
        entered = true;
    }

    private bool done;

    public void OnPointerDown(StarScript star) {
        if (done) return;

        // Stars after the touched one are not cleared here.
        for (int i = 0; i < stars.Length;++i ) {
            StarScript child = stars[i];
            child.highlighted = true;
            if (child == star) {
                rate = i + 1;
                break;
            }
        }
    }

    int rate;

    public void OnPointerUp(StarScript star) {
        // Without a preceding enter, the release counts as a cancel and empties the stars up to
        // and including this one.
        if (entered && !done) {
            parentPanel.Rate(rate);
            done = true;
        } else if (!done) {
            // reset stars
            foreach (StarScript starInner in stars) {
                starInner.highlighted = false;
                if (starInner == star) break;
            }
        }
    }

    public void OnPointerExit(StarScript star) {
        // Leaving a star zeroes rate and clears entered, so the OnPointerUp call below takes the
        // reset branch.
        if (!done) rate = 0;
        entered = false;
        OnPointerUp(star);
    }
}
