/*
 * Three action type values: SEND, ASKFOR and TURN.
 */
namespace Facebook.Unity
{
    public enum OGActionType
    {
        SEND,
        ASKFOR,
        TURN
    }
}
