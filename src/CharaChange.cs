using UnityEngine;

/// <summary>
/// Start and Update are empty, so this component has no effect as shown.
/// </summary>
public class CharaChange : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
