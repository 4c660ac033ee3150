/*
 * Lets the listed keys press the Button on this object by sending it a pointer click event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class KeyboardButtonScript : MonoBehaviour, IKeyListener {
	public KeyCode[] keys = new KeyCode[1];

	public bool consumeAllKeys = true;

	/// <summary>
	/// Returns true when the key press is consumed: a listed key counts if the click was handled or
	/// consumeAllKeys is set.
	/// </summary>
	public bool OnKeyDown() {
		foreach (KeyCode key in keys) {
			if (Input.GetKeyDown(key)) {
				return Click() || consumeAllKeys;
			}
		}
		return consumeAllKeys;
	}

	private bool Click()
	{
		return ExecuteEvents.Execute<IPointerClickHandler>(GetComponent<Button>().gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
	}
}
