using UnityEngine;

/// <summary>
/// Gem part with no behaviour of its own beyond parts_base.
/// </summary>
public class parts_gem : parts_base {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

}
