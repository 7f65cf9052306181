/*
 * Entering this trigger selects tileSetIndex as the current tile set and sends OnClick to this
 * object's scripts.
 */
using UnityEngine;

public class YTileTrigger : MonoBehaviour 
{

	public int tileSetIndex;
	
	void OnTriggerEnter( Collider other )
	{
		GameManager.TerrainManagerObj.CurrTileSet = tileSetIndex;
		gameObject.SendMessage("OnClick");
	}
}
