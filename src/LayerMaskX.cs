using UnityEngine;

/// <summary>
/// Layer masks for physics queries, built from the project's layer names.
/// </summary>
public static class LayerMaskX
{
	/// <summary>
	/// Ground and platforms.
	/// </summary>
	public static int land()
	{
		return 1 << LayerMask.NameToLayer("Land");
	}

	/// <summary>
	/// Everything a unit or effect stands on: ground and props.
	/// </summary>
	public static int solid()
	{
		return (1 << LayerMask.NameToLayer("Land")) | (1 << LayerMask.NameToLayer("Prop"));
	}

	/// <summary>
	/// Characters (the local player and the others) and monsters (creatures included), the layers
	/// SkillControl.getUnitTypeFromLayer tells apart.
	/// </summary>
	public static int units()
	{
		return LayerMaskX.characters() | (1 << LayerMask.NameToLayer("Monster")) | (1 << LayerMask.NameToLayer("Creature"));
	}

	/// <summary>
	/// The local player and the other characters.
	/// </summary>
	public static int characters()
	{
		return (1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Character"));
	}

	public static int prop()
	{
		return 1 << LayerMask.NameToLayer("Prop");
	}
}
