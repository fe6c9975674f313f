/// <summary>
/// Settings shared by monster data and setup.
/// </summary>
public class Monster
{
	/// <summary>
	/// The state a monster's AI starts in. Data stores it as a number ("aistates"); the older
	/// "runawaymonster" flag maps 1 to RunFromPlayer, the earlier name of Runaway.
	/// </summary>
	public enum AIStartStates
	{
		Patrol,
		Runaway,
		Ambush,
		RunFromPlayer = Runaway
	}

	/// <summary>
	/// Body size; its name selects the matching ground-impact and raise effects.
	/// </summary>
	public enum Size
	{
		Small,
		Medium,
		Large
	}

	/// <summary>
	/// How a new monster is placed, as DataBaseCharacter.locateTypes for characters.
	/// </summary>
	public enum locateTypes
	{
		Position,
		StartPoint
	}
}
