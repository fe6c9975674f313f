using UnityEngine;

/// <summary>
/// The current level (Client.level) and the scene's root groups that spawned objects are put under.
/// </summary>
public class Level
{
	public enum types
	{
		Town
	}

	// Created by Unit.initializeGlobalRootNode after every scene load.
	public static Transform parentGroup_Character;
	public static Transform parentGroup_Monster;
	public static Transform parentGroup_NPC;
	public static Transform parentGroup_DropItem;
	public static Transform parentGroup_Sfx;
	public static Transform parentGroup_Label;
	public static Transform parentGroup_Minimap;

	private Level.types type = Level.types.Town;

	public Level.types getType()
	{
		return this.type;
	}
}
