/*
 * Keeps a UnitDirector reference and receives surface data through two methods that take no action
 * on it.
 */
using UnityEngine;

public class UnitFootControl : MonoBehaviour
{
	public UnitDirector unitDirector;
	
	void addSurfaceData (LandControl.surfaceData surfaceData) {
	}
	
	void removeSurfaceData (LandControl.surfaceData surfaceData) {
	}
}
