/// <summary>
/// What an enemy is doing, and so which of its sprites shows.
/// </summary>
public enum CurrentState
{
	Idle,
	Attack,
	Hit,
	Block,
	Dead
}
