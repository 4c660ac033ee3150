/*
 * Turns a speed from 0 to 1 into a needle angle between minAngle and maxAngle, and shows an
 * odometer of the stored total distance plus this trip.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SpeedometerScript : MonoBehaviour {
    public GameObject needle;
    public Text odometerText;

    public float minAngle = 134.3f;
    public float maxAngle = -134;

    [NonSerialized]
    public float speed;
    private float deltaAngle;
    private float smoothSpeed;

    [NonSerialized]
    public long trip;
    private long start;

    private void Awake() {
        // deltaAngle is negative with the defaults, so the needle turns clockwise as speed rises.
        deltaAngle = maxAngle - minAngle;
    }

    private void Start() {
        if (GameManagerImpl.instance != null) {
            start = GameManagerImpl.instance.GetTotalDistance();
        }
    }

    private void Update() {
        // Exponential smoothing: each frame covers a deltaTime fraction of the gap to speed, about
        // 1.7 percent at 60 frames per second.
        smoothSpeed = smoothSpeed * (1 - Time.deltaTime) + speed * Time.deltaTime;

        float angle = minAngle + Mathf.Clamp(smoothSpeed, 0f, 1f) * deltaAngle;

        needle.transform.localEulerAngles = new Vector3(0, 0, angle);
        // Integer division drops the last three digits. The format pads to six spaced digits, so
        // 1234 shows as 0 0 1 2 3 4.
        odometerText.text = String.Format("{0:0 0 0 0 0 0}", (start + trip)/1000);
    }
}
