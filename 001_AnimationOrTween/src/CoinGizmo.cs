using UnityEngine;

public class CoinGizmo : MonoBehaviour {


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Editor-only marker; the icon name resolves from the project's Gizmos folder.
	/// </summary>
	void OnDrawGizmos () {
		Gizmos.DrawIcon (transform.position, "Coin.tga");
	}

}
