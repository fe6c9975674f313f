/*
 * Keeps a row of ground nodes under the object tracked by ChaDirector.main by recycling them
 * instead of creating new ones. Each frame, checkPosition compares that object's x with the first
 * node and moves either the first node to the back or the last node to the front, one platformSize
 * away. The list order is the nodes' left-to-right order, and both moves keep it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlatformController : MonoBehaviour
{
    [SerializeField]
    List<Transform> platformNodes = new List<Transform>();
    public float platformSize = 1;
    public float platformMaximumOffset = 1;


    void Start()
    {
    }

    void Update()
    {
        checkPosition();
    }

    /// <summary>
    /// Does nothing until ChaDirector.main exists, and acts only while the tracked x is right of
    /// the first node. With size 20 and offset 35: first node -30, x 6 gives 36 &gt;= 35, so it
    /// moves forward; first node -10, x 0 gives 0 &lt; 5, so it moves back.
    /// </summary>
    void checkPosition()
    {
        if (ChaDirector.main != null)
        {
            if (platformNodes[0].position.x < ChaDirector.main.thisTransform.position.x)
            {
                if (ChaDirector.main.thisTransform.position.x - platformNodes[0].position.x >= platformMaximumOffset)
                {
                    alignPlatformForward();
                }
                else if (ChaDirector.main.thisTransform.position.x < platformNodes[0].position.x - platformSize + platformMaximumOffset)
                {
                    alignPlatformBackward();
                }
            }
        }
    }

    /// <summary>
    /// Puts the leftmost node one platformSize past the rightmost, keeping its y and z.
    /// </summary>
    void alignPlatformForward()
    {
        Transform node = platformNodes[0];

        platformNodes.RemoveAt(0);

        node.transform.position = new Vector3(platformNodes[platformNodes.Count - 1].transform.position.x + platformSize, node.transform.position.y, node.transform.position.z);

        platformNodes.Add(node);
    }

    /// <summary>
    /// Puts the rightmost node one platformSize before the leftmost.
    /// </summary>
    void alignPlatformBackward()
    {
        Transform node = platformNodes[platformNodes.Count - 1];

        platformNodes.RemoveAt(platformNodes.Count - 1);

        node.transform.position = new Vector3(platformNodes[0].transform.position.x - platformSize, node.transform.position.y, node.transform.position.z);

        platformNodes.Insert(0, node);
    }

    public static void CreateGroundColliderSet()
    {
        GameObject controller = new GameObject("GroundCollider_Control");

        PlatformController platform = controller.AddComponent<PlatformController>();

        for (int i = 0; i < 3; i++)
        {
            GameObject colliderObject = new GameObject("GroundCollider_" + (i + 1));

            colliderObject.transform.position = new Vector3(-30 + (i * 20), 0, 0);
            colliderObject.layer = LayerMask.NameToLayer("Land");
            colliderObject.tag = "Land";

            BoxCollider boxCollider = colliderObject.AddComponent<BoxCollider>();

            boxCollider.size = new Vector3(20, 4, 6);
            // With this center, each box spans x to x+20 and has its top at y 0, so boxes placed
            // 20 apart touch.
            boxCollider.center = new Vector3(10, -2, 0);

            platform.platformNodes.Add(colliderObject.transform);
        }

        platform.platformSize = 20;
        platform.platformMaximumOffset = 35;
    }
}
