using UnityEngine;
using System.Collections.Generic; 

/// <summary>
/// Ball collisions are matched by tag but currently trigger no action.
/// </summary>
public class parts_damage : parts_base {
	private static Dictionary<string, int> exclude_layers;


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnCollisionEnter2D(Collision2D coll) {
		switch(coll.collider.tag) {
		case "Ball":
			break;
		}
	}
}
