/*
 * Component with a serialized ListLight field and a story quest controller field; its Awake does
 * nothing.
 */
using UnityEngine;
using LANLEDOR.List;
using LANLEDOR.TransitionSystem;

public class QuestListController : MonoBehaviour
{
    [SerializeField]
    private ListLight questButtonList;

    private QuestSoloStoryDataController dataController;

    private void Awake()
    {
    }
}
