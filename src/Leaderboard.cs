using System;

/// <summary>
/// A world's friends' board from the server, best first.
/// </summary>
[Serializable]
public class Leaderboard {

	[Serializable]
	public class Row {
		/// <summary>The player's Facebook id.</summary>
		public string id;
		public string name;
		public int meters;
	}

	public Row[] rows;
}
