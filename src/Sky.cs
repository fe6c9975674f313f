/*
 * An empty component with no fields or behaviour, present only as an addable component.
 */
using UnityEngine;

[AddComponentMenu("Blast Breaker/Environment/Sky")]
public class Sky : MonoBehaviour
{	
}
