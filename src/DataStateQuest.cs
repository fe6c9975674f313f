/*
 * Serializable quest stored as five ints: param[0] selects the objective, matching Objectives
 * values 1 to 6, and param[1] is the count filled into the description.
 */
using System;

[Serializable]
public class DataStateQuest
{
	public DataStateQuest.Objectives getObjectiveType()
	{
		return (DataStateQuest.Objectives)this.param[0];
	}

	public string getNameContent()
	{
		// Values outside 1 to 6, including None's 0, give the title Untitle.
		switch (this.param[0])
		{
		case 1:
			return "All out battle!";
		case 2:
			return "Upgrades needed";
		case 3:
			return "Skill user";
		case 4:
			return "Over your limits";
		case 5:
			return "Exceeding power";
		case 6:
			return "A little boost";
		default:
			return "Untitle";
		}
	}

	public string getDescriptionContent()
	{
		// Example: param[0] 3 and param[1] 5 yield "Enter battle and use any Skills for 5 times.";
		// unknown objectives yield an empty string.
		switch (this.param[0])
		{
		case 1:
			return string.Format("Enter into battle for {0} times.", this.param[1]);
		case 2:
			return string.Format("Upgrade any equipment for {0} times.", this.param[1]);
		case 3:
			return string.Format("Enter battle and use any Skills for {0} times.", this.param[1]);
		case 4:
			return string.Format("Enter battle and use Overdrive attack for {0} times.", this.param[1]);
		case 5:
			return string.Format("Enter battle and use Xceed attack for {0} times.", this.param[1]);
		case 6:
			return string.Format("Enter battle and use {0} of any Booster item.", this.param[1]);
		default:
			return string.Empty;
		}
	}

	public int[] param = new int[5];

	public enum Objectives
	{
		None,
		PlayBattle,
		UpgradeItem,
		UseSkill,
		UseOverdrive,
		UseXceed,
		UseBooster
	}
}
