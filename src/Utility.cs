using UnityEngine;
using System.IO;

public static class Utility {

	/// <summary>
	/// The file under the persistent data folder where a manager keeps its data.
	/// </summary>
	public static string DataFilePath(string name) {
		Directory.CreateDirectory(Application.persistentDataPath);
		return Path.Combine(Application.persistentDataPath, name);
	}

	/// <summary>
	/// Hours, minutes and seconds, for example 3725 gives 1:02:05.
	/// </summary>
	public static string formatTime(long seconds) {
		return string.Format("{0}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
	}
}
