/*
 * Serializable usable-item stack: the inherited item id plus a quantity in quan.
 */
using System;

[Serializable]
public class DataStateItemUsable : DataStateItem
{
	public int quan;
}
