/*
 * Holds a single TerrainTile reference behind a plain read-write property.
 */
using UnityEngine;

public class ReferenceHelper : MonoBehaviour {
	private TerrainTile reference;
	
	public TerrainTile Reference {
		get {
			return this.reference;
		}
		set {
			reference = value;
		}
	}
}
