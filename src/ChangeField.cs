/*
 * Switches five mesh renderers between noon and night materials as one set. Because isNoon starts
 * false, Start applies the night set. Each Change call flips isNoon and reapplies all five, so two
 * calls bring back the previous look.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class ChangeField : MonoBehaviour
{
	[SerializeField]
	MeshRenderer _banmen;	
	[SerializeField]
	Material _banmenNight;
	[SerializeField]
	Material _banmenNoon;

	[SerializeField]
	MeshRenderer _bg;	
	[SerializeField]
	Material _bgNight;
	[SerializeField]
	Material _bgNoon;

	[SerializeField]
	MeshRenderer _cylinder;	
	[SerializeField]
	Material _cylinderNight;
	[SerializeField]
	Material _cylinderNoon;

	[SerializeField]
	MeshRenderer _ground;	
	[SerializeField]
	Material _groundNight;
	[SerializeField]
	Material _groundNoon;

	[SerializeField]
	MeshRenderer _mahou;	
	[SerializeField]
	Material _mahouNight;
	[SerializeField]
	Material _mahouNoon;

	bool isNoon = false;

	// Use this for initialization
	void Start ()
	{
		Set ();
	}

	public void Change () 
	{
		isNoon = ! isNoon;
		Set ();
	}

	/// <summary>
	/// Each renderer and material field must be set in the inspector. A missing renderer makes this
	/// method throw, beginning at the call from Start.
	/// </summary>
	void Set ()
	{
		if (isNoon) 
		{
			_banmen.material = _banmenNoon;
			_bg.material = _bgNoon;
			_cylinder.material = _cylinderNoon;
			_ground.material = _groundNoon;
			_mahou.material = _mahouNoon;
		} else {
			_banmen.material = _banmenNight;
			_bg.material = _bgNight;
			_cylinder.material = _cylinderNight;
			_ground.material = _groundNight;
			_mahou.material = _mahouNight;
		}
	}
}
