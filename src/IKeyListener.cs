/// <summary>
/// A panel part that can take a key press; returns true when it handled the key.
/// </summary>
public interface IKeyListener {
	bool OnKeyDown();
}
