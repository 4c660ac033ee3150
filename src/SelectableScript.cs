/*
 * Base for carousel items. ScrollRectScript matches their identifier in ScrollTo, and subclasses
 * supply the button caption and the selection action.
 */
using UnityEngine;

public abstract class SelectableScript : MonoBehaviour {
    private string _identifier;

    public string identifier {
        get {
            return _identifier;
        }
        protected set {
            _identifier = value;
        }
    }

    public abstract string ButtonCaptionText();

    public abstract void Select();
}
