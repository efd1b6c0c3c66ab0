/// <summary>
/// Where a swipe stands against an enemy's collider: it must enter, be inside and leave again.
/// </summary>
public enum ColliderState
{
	None,
	Entered,
	Inside,
	Outside
}
