using UnityEngine;

public class ManagerWrapper<I, D> where I : Component where D : I {

	private static I _instance = null;
	private static GameObject _prefab = null;

	protected ManagerWrapper() { }

	private static System.Object _lock = new System.Object();

	protected static I instance {
		get {
			lock (_lock) {
				if (_instance == null) {
					GameObject gameObject = (_prefab != null) ? Object.Instantiate(_prefab) : new GameObject();
					if ((_instance = gameObject.GetComponent<I>()) == null) {
						_instance = gameObject.AddComponent<D>();
					}
					if (_instance != null) {
						Object.DontDestroyOnLoad(gameObject);
						gameObject.name = _instance.GetType().Name;
					}
				}
				return _instance;
			}
		}
	}

	/// <summary>
	/// Destroys any existing instance, so the next access rebuilds from the new prefab.
	/// </summary>
	public static void SetPrefab(GameObject prefab) {
		lock (_lock) {
			if (_instance != null) {
				Object.Destroy(_instance.gameObject);
				_instance = null;
			}
			_prefab = prefab;
		}
	}
}
