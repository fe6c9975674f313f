/*
 * Holds a renderer and a numeric ID, offers inspector context-menu items that fill them, and
 * builds the asset name for a monster's main material.
 */
using UnityEngine;

public class MonLoadMat : MonoBehaviour {

    [ContextMenuItem("get Renderer", "GetRenderer")]
    public Renderer ArmorRenderer;

    [ContextMenuItem("get ID", "GetMonID")]
    public int MonID;

    // Use this for initialization
    void Start() {
    }

    public void GetRenderer()
    {
        ArmorRenderer = GetComponent<Renderer>();
    }

    public void GetMonID()
    {
        if (gameObject.name.StartsWith("objMon"))
        {
            try
            {
                // Reads the six characters after the objMon prefix, so objMon000123 gives 123. A
                // name too short for Substring throws, the exception is caught, and MonID is left
                // unchanged.
                MonID = gameObject.name.Substring(6, 6).ToInt32_();
            }
            catch 
            {
                
            }
        }
    }

    public void GetMonID(int ID)
    {
        MonID = ID;
    }

    public static Material getMonMaterial(int monsterID)
    {
        // The ID is zero-padded to six digits, so 123 gives matMon000123_Main.
        return DataBaseMonster.assetLoad<Material>(monsterID, "matMon" + monsterID.ToString("000000") + "_Main", ".mat");
    }
}
