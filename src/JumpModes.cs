/// <summary>
/// How a unit jumps (UnitDirector.jumpMode).
/// </summary>
public enum JumpModes
{
	Normal
}
