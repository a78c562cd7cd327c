/*
 * Loads one font from Resources; RequestChalkduster returns null until LoadFonts has run.
 */
using UnityEngine;

public static class FontHandler {

	static Font chalkduster = null;
	
	public static void LoadFonts() {
		chalkduster = (Font) Resources.Load("Fonts/Chalkduster/Chalkduster_56");
	}
	
	public static Font RequestChalkduster (int size) {
		return chalkduster;
	}
}
