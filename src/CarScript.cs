/*
 * Base vehicle behaviour holding shop data, body parts, driver controls, fuel and upgrade levels.
 * Each physics step it derives a normalized speed from the rear wheel's spin and burns fuel,
 * faster while go or stop is set. Upgrade levels are clamped and mapped to 0 to 1 values stored in
 * protected fields for subclasses. The driver does not collide with the car until ReleaseCharacter
 * frees its joints.
 */
using UnityEngine;

abstract public class CarScript : MonoBehaviour
{
    #region Shop

    public string identifier;
    public int price;
    public Sprite preview;

    #endregion

    #region Components

    protected GameObject frontAxelObject;
    protected GameObject rearAxelObject;

    public GameObject chassis;
    public GameObject frontWheel;
    public GameObject rearWheel;

    protected Rigidbody2D rearWheelBody;
    /// <summary>
    /// Stored in chassis-local space so that chassisCenter follows the chassis as it moves and
    /// rotates.
    /// </summary>
    private Vector3 chassisLocalCenter;

    public GameObject character;
    public Joint2D[] characterJoints;

    #endregion

    #region Controls

    /// <summary>
    /// These control flags are set at runtime and are not serialized.
    /// </summary>
    [System.NonSerialized]
    public bool go;
    [System.NonSerialized]
    public bool stop;
    [System.NonSerialized]
    public bool park = true;
    
    #endregion

    #region Physics

    /// <summary>
    /// Rear-wheel angular velocity that counts as speed 1. With the default 5000, a wheel spin of
    /// 2500 gives speed 0.5.
    /// </summary>
    public float referenceWheelAngularVelocity = 5000;

    private float _speed;

    #endregion

    #region "Score km"
    [System.NonSerialized]
    public bool driverDown;
    #endregion

    #region GameCenter

    public string gameCenterUnlockAchievement;
    public string gameServicesUnlockAchievement;
    public string gameCircleUnlockAchievement;

    #endregion

    #region Fuel

    public float fuelConsumptionIdle = .01f;
    public float fuelConsumptionActive = .04f;
    public float maxFuelConsumptionRatio = 1;
    public float minFuelConsumptionRatio = 1;

    /// <summary>
    /// Multiplier on fuel burn. Only the part-4 (fuel) upgrade changes it.
    /// </summary>
    private float fuelConsumptionRatio = 1;
    [System.NonSerialized]
    public float remainingFuel = 1;
    #endregion

    #region Upgrade
    protected float engineUpdate;
    protected float suspensionUpdate;
    protected float tiresUpdate;
    protected float fwdUpdate;
    protected float fuelUpgrade;

    [HideInInspector]
    public int[] upgradeParts = new int[] { 0, 1, 2, 3 };
    [HideInInspector]
    public int[] upgradePriceTiers = new int[] { 1, 1, 1, 1 };
    [HideInInspector]
    public int[] upgradeMaxLevels = new int[] { 10, 10, 10, 10};
    [HideInInspector]
    public int[] upgradeLevels = new int[] { 1, 1, 1, 1};

    [System.NonSerialized]
    public float[] upgradeValues = new float[4];
    #endregion

    public virtual GameObject player
    {
        get { return null; }
    }

    public Vector3 chassisCenter
    {
        get { return chassis.transform.TransformPoint(chassisLocalCenter); }
    }

    public float speed
    {
        get { return _speed; }
    }

    public bool outOfFuel
    {
        get { return remainingFuel <= 0; }
    }

    public virtual string[] upgradeNames
    {
        get { return new string[] { "Engine", "Suspension", "Tires", "4x4", "Fuel Tank" }; }
    }

    #region MonoBehaviour

    public virtual void Awake()
    {
        rearWheelBody = rearWheel.GetComponent<Rigidbody2D>();

        // Captured once, from the polygon collider's bounds at Awake.
        chassisLocalCenter = chassis.transform.InverseTransformPoint(
            chassis.GetComponent<PolygonCollider2D>().bounds.center);

        // Layers 8 and 9 ignore each other until ReleaseCharacter turns this back off. This is a
        // global Physics2D setting, not a per-car one.
        Physics2D.IgnoreLayerCollision(8, 9, true);
    }

    private void FixedUpdate()
    {
        _speed = Mathf.Abs(rearWheelBody.angularVelocity) / referenceWheelAngularVelocity;

        float fuelConsumption = (go || stop) ? fuelConsumptionActive : fuelConsumptionIdle;
        // With a 0.02 s step, active burn of 0.04 and ratio 1, a full tank of 1 lasts 1250 steps,
        // or 25 s. Idle burn lasts 100 s.
        remainingFuel -= Time.fixedDeltaTime * fuelConsumption * fuelConsumptionRatio;
        if (remainingFuel < 0) remainingFuel = 0;
    }

    #endregion

    #region Upgrade
    
    public virtual void ApplyUpgrades()
    {
        for (int u = 0;u < 4; u++)
        {
            // Each level is clamped to 1..max and mapped to (level - 1) / (max - 1). With max 10,
            // level 1 gives 0, level 4 gives about 0.333 and level 10 gives 1.
            if (upgradeLevels[u] < 1) upgradeLevels[u] = 1;
            if (upgradeLevels[u] > upgradeMaxLevels[u]) upgradeLevels[u] = upgradeMaxLevels[u];

            float range = 1f / (upgradeMaxLevels[u] - 1);
            upgradeValues[u] = range * (upgradeLevels[u] - 1);
            ApplyUpgrade(u, upgradeValues[u]);
        }
    }

    public virtual void ApplyUpgrade(int upgrade, float value)
    {
        switch (upgradeParts[upgrade])
        {
            case 0: engineUpdate = value; break;
            case 1: suspensionUpdate = value; break;
            case 2: tiresUpdate = value; break;
            case 3: fwdUpdate = value; break;
            case 4:
                // Interpolates from maxFuelConsumptionRatio at value 0 to minFuelConsumptionRatio
                // at value 1.
                fuelConsumptionRatio = maxFuelConsumptionRatio - (maxFuelConsumptionRatio - minFuelConsumptionRatio) * value;
                break;
        }
    }

    public void SetUpgradeLevels(int u0, int u1, int u2, int u3)
    {
        upgradeLevels[0] = u0;
        upgradeLevels[1] = u1;
        upgradeLevels[2] = u2;
        upgradeLevels[3] = u3;

        ApplyUpgrades();
    }
    #endregion

    public void ReleaseCharacter()
    {
        foreach (Joint2D joint in characterJoints)
        {
            joint.enabled = false;
        }

        // Re-enables collisions between layers 8 and 9 once the driver is loose.
        Physics2D.IgnoreLayerCollision(8, 9, false);

        driverDown = true;
    }

    public void Refuel()
    {
        remainingFuel = 1;
    }

    abstract public void SetParticleColor(Color color);
}
