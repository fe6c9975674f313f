/*
 * Sends a configured Unity message to a set of transforms when SendMsg is called with a matching
 * ID. Inspector fields set the message name, the ID to answer to, and which typed payload field to
 * send. SendMsg picks the payload by SendMsgType and invokes SendMessage with it on each listed
 * transform.
 */
using UnityEngine;

public class MonAnimMessageToBone : MonoBehaviour {

    public Transform[] SendMsgTranform;

    public bool MoveToParent = false;

    public MsgType SendMsgType;
    /// <summary>
    /// SendMsg does nothing unless its argument equals this value.
    /// </summary>
    public int MsgID = 0;

    public string Msg;
    public bool MsgBool = false;
    public int MsgInt = 0;
    public float MsgFloat = 0f;
    public string MsgString;
    public Color MsgColor;
    public Vector2 MsgV2;
    public Vector3 MsgV3;
    public Vector4 MsgV4;

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
    }


    public void SendMsg(int SendID)
    {
        if (SendID == MsgID)
        {
            // Only one payload field is read per call, chosen by this type; the other Msg fields
            // are ignored.
            switch (SendMsgType)
            {
                case MsgType.Null:
                    // The Null case calls SendMessage with the method name alone and no argument.
                    SendMsgTranform.ForEach_(T => T.SendMessage(Msg));
                    break;

                case MsgType.Boolean:
                    SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgBool));
                    break;

                case MsgType.Integer:
                    SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgInt));
                    break;

                case MsgType.Float:
                    SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgFloat));
                    break;

                case MsgType.String:
                    SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgString));
                    break;

                case MsgType.Color:
                    SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgColor));
                    break;

                case MsgType.Vector2:
                    SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgV2));
                    break;

                case MsgType.Vector3:
                    SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgV3));
                    break;

                case MsgType.Vector4:
                    SendMsgTranform.ForEach_(T => T.SendMessage(Msg, MsgV4));
                    break;
            }
        }
    }

    public enum MsgType
    {
        /// <summary>
        /// Null is -1, so the rest count up from 0: Boolean is 0 and Vector4 is 7. Any value
        /// outside these cases matches no branch and sends nothing.
        /// </summary>
        Null = -1,
        Boolean,
        Integer,
        Float,
        String,
        Color,
        Vector2,
        Vector3,
        Vector4
    }
}
