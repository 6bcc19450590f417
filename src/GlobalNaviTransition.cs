/*
 * Chooses the default window: the base default only when OutGameDataContainer exists and asks for
 * a global navi, otherwise an empty name.
 */
using Revolve.DataContainer;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;

public class GlobalNaviTransition : TransitionSystem
{
	protected override string GetDefaultWindowName()
	{
		OutGameDataContainer dataContainer = SingletonMonoBehaviour<OutGameDataContainer>.Instance;

		// ★★★注意★★★
		// OutGameから起動しないシーン（デバッグシーン）で使用できるようにする。
		if (dataContainer != null &&
		    dataContainer.IsCreateGlobalNavi == true)
		{
			return base.GetDefaultWindowName();
		}else
		{
			return string.Empty;
		}

	}


}
