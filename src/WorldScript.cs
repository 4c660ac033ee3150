using UnityEngine;

/// <summary>
/// World carousel item: shows its lock while the world is not bought and selects it through the menu.
/// </summary>
public class WorldScript : SelectableScript {
    public World world;
    public GameObject lockIcon;

    private void Awake() {
        identifier = world.identifier;
    }

    private void Start() {
        Refresh();
    }

    public override string ButtonCaptionText() {
        return GameManagerImpl.instance.IsWorldUnlocked(world) ? "PLAY" : world.price.ToString();
    }

    public override void Select() {
        FindObjectOfType<MenuScript>().SelectWorld(world, (success) => Refresh());
    }

    private void Refresh() {
        lockIcon.SetActive(!GameManagerImpl.instance.IsWorldUnlocked(world));
    }
}
