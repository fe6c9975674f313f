/*
 * Serializable learned skill: skill id and a level starting at 1.
 */
using System;

[Serializable]
public class DataStateSkill
{
	public int id;
	public int lv = 1;
}
