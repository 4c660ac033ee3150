using UnityEngine;

/// <summary>
/// Vehicle carousel item: shows its lock while the vehicle is not bought and selects it through the
/// menu.
/// </summary>
public class VehicleScript : SelectableScript {
    public GameObject prefab;
    public GameObject lockIcon;

    private CarScript car;

    private void Awake() {
        car = prefab.GetComponent<CarScript>();
        identifier = car.identifier;
    }

    private void Start() {
        Refresh();
    }

    public override string ButtonCaptionText() {
        return GameManagerImpl.IsVehicleUnlocked(identifier) ? "SELECT" : car.price.ToString();
    }

    public override void Select() {
        FindObjectOfType<MenuScript>().SelectCar(prefab, (success) => Refresh());
    }

    private void Refresh() {
        lockIcon.SetActive(!GameManagerImpl.IsVehicleUnlocked(identifier));
    }
}
