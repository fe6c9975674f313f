/*
 * Sends a named message to a list of transforms whenever any collider enters this trigger. An
 * optional payload is taken from the Msg field that SendMsgType selects.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody), typeof(Collider))]
public class SkillTrigSendMsg : MonoBehaviour {

    public Transform[] SendMsgTranform;
    public string Msg;
    public MsgType SendMsgType;

    public bool MsgBool = false;
    public int MsgInt = 0;
    public float MsgFloat = 0;
    public string MsgString;
    public Color MsgColor;
    public Vector2 MsgV2;
    public Vector3 MsgV3;
    public Vector4 MsgV4;

    /// <summary>
    /// Unity saves enum fields as their numbers, so reordering these members changes what existing
    /// saved setups send. Null is -1, so Boolean starts at 0.
    /// </summary>
    public enum MsgType
    {
        Null=-1,
        Boolean, 
        Integer,
        Float,
        String,
        Color,
        Vector2,
        Vector3,
        Vector4
    }

    public void OnTriggerEnter(Collider c)
    {
        switch (SendMsgType)
        {
            // SendMessage calls every method named Msg on the target's components. Null passes no
            // argument, and under the default options a target with no receiver logs an error.
            case MsgType.Null: SendMsgTranform.ForEach_(T => T.SendMessage(Msg)); break;
            case MsgType.Boolean: SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgBool)); break;
            case MsgType.Integer: SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgInt)); break;
            case MsgType.Float: SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgFloat)); break;
            case MsgType.String: SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgString)); break;
            case MsgType.Color: SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgColor)); break;
            case MsgType.Vector2: SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgV2)); break;
            case MsgType.Vector3: SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgV3)); break;
            case MsgType.Vector4: SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgV4)); break;
        }
    }

    void Start()
    {
    }

    void Update() {

    }
}
