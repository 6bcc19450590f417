/*
 * Connects a list of (user progress, master mission) pairs to the ListLight list. Awake installs
 * three callbacks: one names the prefab for an index, one resets a row and one fills it.
 * SetMissionItemlList swaps in new data and asks the list to redraw. Every filled row receives the
 * same tap callback.
 */
using System.Collections.Generic;
using Revolve.ModelData;
using Revolve.Models;
using LANLEDOR.List;
using UniRx;
using System;
using UnityEngine;

public class MissionListController : MonoBehaviour
{
    [SerializeField]
    private ListLight missionItemList;
    List<Tuple<UserMissionModelData, MasterMissionModel>> missionModelList;

    System.Action<MasterMissionModel, int> itemEnter;

    public void SetMissionItemlList(List<Tuple<UserMissionModelData, MasterMissionModel>> modelList, System.Action<MasterMissionModel,int> callback)
    {
        missionModelList = modelList;
        itemEnter = callback;
        // Data and callback are stored before ReDraw so the installed callbacks read the new list.
        missionItemList.ReDraw();
    }

    private void Awake()
    {
        // Returns null when no list is set or the index falls outside it. Only in-range indices
        // get the shared MissionItem prefab path.
        missionItemList.GetListItemName = index =>
        {
            if (null == missionModelList) return null;
            if (0 <= index && index < missionModelList.Count)
                return "Mission/MissionItem";
            else
                return null;
        };

        missionItemList.ListItemInitialize = (index, gameObject) =>
        {
            var controller = gameObject.GetComponent<MissionItemController>();
           controller.Clear();
        };

        // Repeats the bounds check, then passes the pair and the stored callback to the row's
        // MissionItemController.
        missionItemList.ListItemInjection = (index, gameObject) =>
        {
            if (null == missionModelList) return;
            if (0 <= index && index < missionModelList.Count)
            {
            var controller = gameObject.GetComponent<MissionItemController>();
            var missionItemModel = missionModelList[index];
                controller.SetMissionItem(missionItemModel.Item1, missionItemModel.Item2, itemEnter);
            }
        };

    }
}
