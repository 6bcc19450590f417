using UnityEngine;

/// <summary>
/// トップ画面のコントロール
/// </summary>
public class TopWindow : MonoBehaviour 
{
	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start () 
	{
	}

	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update () 
	{
	}

	public void OnButtleButton()
	{
		// The scene must be named exactly "Battle" in the build settings.
		Application.LoadLevel ("Battle");
	}
}
