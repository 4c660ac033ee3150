/// <summary>
/// What the music plays for; AudioManagerImpl picks the mixer snapshot of each.
/// </summary>
public enum MusicMode {
	Menu,
	Play,
	Paused,
	Finished
}
