/*
 * On Start, ends the fade loading screen before base setup. The default window is the name
 * OutGameDataContainer asks for, falling back to the base default when the container is missing or
 * the name is empty.
 */
using Revolve.DataContainer;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using LANLEDOR.TransitionSystem;

public class MainTransition : TransitionSystem
{
    public void Start()
    {
        FadeSceneTransition.Instance.EndSceneLoading();
        base.Start();
    }

    protected override string GetDefaultWindowName()
    {
        OutGameDataContainer dataContainer = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
        if (dataContainer == null)
            return base.GetDefaultWindowName();

        string transitionName = dataContainer.GetOpenWindowName();

        if (string.IsNullOrEmpty(transitionName) == true)
        {
            return base.GetDefaultWindowName();
        }

        return transitionName;
    }
}
