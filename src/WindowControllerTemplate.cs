using UnityEngine;

/// <summary>
/// Starting point for new controllers: every required hook is overridden, logging only, and the
/// processing hooks keep their defaults.
/// </summary>
public class WindowControllerTemplate : LANLEDOR.TransitionSystem.WindowControllerAbstract
{
	/// <summary>
	/// 生成
	/// </summary>
	public override void onWindowCreate()
	{
		Debug.Log("WindowControllerTemplate onWindowCreate");
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public override void onWindowDestroy()
	{
		Debug.Log("WindowControllerTemplate onWindowDestroy");
	}

	/// <summary>
	/// 開いた時に通知
	/// </summary>
	public override void onWindowOpen()
	{
		Debug.Log("WindowControllerTemplate onWindowOpen");
	}

	/// <summary>
	/// 閉じた時に通知
	/// </summary>
	public override void onWindowClose()
	{
		Debug.Log("WindowControllerTemplate onWindowClose");
	}

	/// <summary>
	/// 毎フレーム呼ばれる
	/// </summary>
	public override void onUpdate()
	{
	}
}
