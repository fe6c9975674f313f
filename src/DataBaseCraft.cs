/*
 * Empty DataBase subtype whose format has no placeholder, so every accessId loads
 * DataBase/Craft/CraftData.
 */
using UnityEngine;

[System.Serializable]
[DataBase.Setting("DataBase/Craft/", "CraftData", false, 1)]
public class DataBaseCraft : DataBase
{
    
}
