/*
 * Blends two colors linearly by value and returns an endpoint unchanged when value falls outside
 * zero to one.
 */
using UnityEngine;

public class ColorX {
	public static Color Lerp(Color from, Color to, float value) {
		return value < 0 ? from : value > 1 ? to : new Color(
				(to.r - from.r) * value + from.r,
					(to.g - from.g) * value + from.g,
					(to.b - from.b) * value + from.b,
					(to.a - from.a) * value + from.a
			);
	}

	/// <summary>
	/// Blends RGB only, e.g. value 0.5 gives the midpoint with alpha to.a; below zero the whole
	/// from color, alpha included, is returned.
	/// </summary>
	public static Color LerpRGB(Color from, Color to, float value) {
		return value < 0 ? from : value > 1 ? to : new Color(
				(to.r - from.r) * value + from.r,
					(to.g - from.g) * value + from.g,
					(to.b - from.b) * value + from.b,
					to.a
			);
	}
}
