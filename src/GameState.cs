/// <summary>
/// The states of a round; a new Game starts in the menu.
/// </summary>
public enum GameState
{
	Menu,
	Play,
	Pause,
	Victory,
	Fail,
	Intermission
}
