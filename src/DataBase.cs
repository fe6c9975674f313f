/*
 * Loads data assets from Resources on demand and caches them in one static table, keyed first by
 * the requested type and then by access id. Each subtype carries a Setting attribute that turns an
 * access id into a resource path. LoadData reads that attribute, builds the path and stores
 * whatever Resources.Load returns. AccessData loads only ids that are not yet cached and returns
 * the cached object cast to the type, or the type's default when loading failed. ClearData drops a
 * whole type table or single ids, so the next access loads them again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

using System.Security.Cryptography;
using System.Security;

/// <summary>
/// Item 数据库的基类，通过Type字段，获取Item内部动态Hash表然后按照ID获取相关条目。
/// </summary>
[System.Serializable]
public class DataBase : ScriptableObject
{
    //------------------------------------------------------------------------and----------------------------------
    [System.AttributeUsage(AttributeTargets.Class)]
    public class Setting : System.Attribute
    {
        public bool useAccessId = false;
        public string path = "DataBase/..";
        public string fileNameFormat = "prefix{0:000}";
        public int splitFolderEveryAccessId = 100;
        public Setting(string newPath, string newFileNameFormat, bool newUseAccessId, int newSplitFolderEveryAccessId)
        {
            path = newPath;
            fileNameFormat = newFileNameFormat;
            useAccessId = newUseAccessId;
            splitFolderEveryAccessId = newSplitFolderEveryAccessId;
        }
        public string getResourcePath(int accessId)
        {
            string _path = path;
            if (useAccessId)
            {
                // Rounds the id down to a multiple of splitFolderEveryAccessId to name the folder.
                // With a split of 100, id 257 gives 257 - 57 = 200, so a format of "item{0:000}"
                // appends "item200/item257" to path. A split of zero throws DivideByZeroException.
                int newAccessId = (accessId - (accessId % splitFolderEveryAccessId)) / splitFolderEveryAccessId * splitFolderEveryAccessId;
                _path += string.Format(fileNameFormat, newAccessId) + "/";
                _path += string.Format(fileNameFormat, accessId);
            }
            else
            {
                // Without folders the file sits directly under path: format "dbBattle{0:000}" with
                // id 7 gives "DataBase/Battle/dbBattle007". A format with no placeholder ignores
                // the id.
                _path += string.Format(fileNameFormat, accessId);
            }
            return _path;
        }
    }

    //------------------------------------------------------------------------
    public int accessId = -1;
    public string label = string.Empty;

    /// <summary>
    /// Shared by every subtype and never emptied automatically. The outer key is the generic T used
    /// at the call, not the runtime type of the asset.
    /// </summary>
    public static Dictionary<System.Type, Dictionary<int, object>> database = new Dictionary<System.Type, Dictionary<int, object>>();
    #region <<Load>>
    public static void LoadData<T>(params int[] accessId)
    {
        // Inherited attributes are searched too, and only the first Setting is used; a type
        // without one loads nothing and logs nothing.
        object[] myAttributes = typeof(T).GetCustomAttributes(typeof(Setting), true);
        if (myAttributes != null && myAttributes.Length > 0)
        {
            Setting _databaseSetting = (Setting)myAttributes[0];
            for (int i = 0; i < accessId.Length; i++)
            {
                string _path = _databaseSetting.getResourcePath(accessId[i]);
                object data = Resources.Load(_path);
                // Failed loads are not cached, so later AccessData calls retry the load; the error
                // is logged only inside the editor.
                if (data == null)
                {
                    if (Application.isEditor)
                    {
                        Debug.LogError("Can't load database type " + typeof(T).ToString() + " accessId " + accessId[i] + " not available.");
                    }
                }
                else if (!database.ContainsKey(typeof(T)))
                {
                    Dictionary<int, object> newTable = new Dictionary<int, object>();
                    newTable.Add(accessId[i], data);
                    database.Add(typeof(T), newTable);
                }
                else
                {
                    // Dictionary.Add throws if this id is already cached, so callers must skip ids
                    // that are already loaded, as AccessData does.
                    database[typeof(T)].Add(accessId[i], data);
                }
            }
        }
    }
    #endregion

    #region <<Access>>
    public static T AccessData<T>(int accessId = 0)
    {
        if (!database.ContainsKey(typeof(T)))
        {
            LoadData<T>(accessId);
        }
        else if (!database[typeof(T)].ContainsKey(accessId))
        {
            LoadData<T>(accessId);
        }
        // The cast throws InvalidCastException if the asset at that path is not a T; a missing
        // asset returns default(T), which is null for classes.
        return database.ContainsKey(typeof(T)) && database[typeof(T)].ContainsKey(accessId) ? (T)database[typeof(T)][accessId] : default(T);
    }

    public static bool CheckData<T>(int accessId)
    {
        Debug.Log(database.ContainsKey(typeof(T)));
        if (database.ContainsKey(typeof(T)))
        {
            return database[typeof(T)].ContainsKey(accessId);
        }
        return false;
    }
    #endregion

    #region <<Clear>>
    public static void ClearData<T>()
    {
        if (database.ContainsKey(typeof(T)))
        {
            database.Remove(typeof(T));
        }
    }

    /// <summary>
    /// Ids not in the table are ignored, and the type's table stays in the cache even when it ends
    /// up empty.
    /// </summary>
    public static void ClearData<T>(params int[] accessId)
    {
        if (database.ContainsKey(typeof(T)))
        {
            for (int i = 0; i < accessId.Length; i++)
            {
                database[typeof(T)].Remove(accessId[i]);
            }
        }
    }
    #endregion
}
