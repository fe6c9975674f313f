using UnityEngine;

public class Pathfinder : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so null before that; the last instance to wake wins.
    /// </summary>
    public static Pathfinder main;

    public GuestSpawnPoint[] lobbyGuestSpawnPoint;
    public GameObject lobbyPlayer_ChaObject;
    public GameObject[] lobbyGuest_ChaObject;
    public GameObject[] lobbyAvatarPreview_ChaObject;

    void Awake() {
        main = this;
    }

    // Start is called before the first frame update
    void Start()
    {
    }
}
