/*
 * Empty PropertyAttribute used as a marker on fields; it carries no data.
 */
using UnityEngine;

public class extToggleAttribute : PropertyAttribute {
	public extToggleAttribute() {

	}
}
