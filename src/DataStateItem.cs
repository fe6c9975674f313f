/*
 * Serializable base item carrying only the item id shared by subclasses.
 */
using System;

[Serializable]
public class DataStateItem
{
	public int id;
}
