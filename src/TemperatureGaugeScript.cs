using System;

/// <summary>
/// The cool-down dialog's gauge: the vehicle's heat against the overheat mark.
/// </summary>
public class TemperatureGaugeScript : GaugeScript {

	public const int overheated = 10;

	[NonSerialized]
	public string vehicle;

	override protected void Update () {
		if (vehicle != null) {
			value = (float) GameManagerImpl.instance.GetTemperature(vehicle)[0] / overheated;
		}
		base.Update();
	}
}
