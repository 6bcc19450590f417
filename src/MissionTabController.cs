/*
 * Switches the mission tab visuals and reports tab taps as integer indices that match
 * MissionDataController.MissionTypes.
 */
using System;
using UnityEngine;

public class MissionTabController : MonoBehaviour
{
    public enum MissionTabTypes
    {
        Event = 0, 
        Normal, 
        Achieve, 
        
    }
    [SerializeField]
    private GameObject[] EnableObjects;
    [SerializeField]
    private GameObject[] DisableObjects;

    private Action<int> onTabEnter;
    
    /// <summary>
    /// コールバックのセット
    /// </summary>
    /// <param name="callback"></param>
    public void SetCallback(Action<int> callback) {
        onTabEnter = callback;
	}

    /// <summary>
    /// Only the index equal to the tab shows its enabled object and hides its disabled one. For
    /// example, Normal (1) shows EnableObjects[1] plus the disabled looks of 0 and 2.
    /// DisableObjects needs at least as many entries as EnableObjects.
    /// </summary>
    public void SetMissionTab(MissionTabTypes type) {
		int len = EnableObjects.Length;
		for (int i = 0; i < len; i++) {
            EnableObjects[i].SetActive(i == (int)type);
            DisableObjects[i].SetActive(i != (int)type);
		}
	}

    public void OnTabClick(int n) {
        
        // Visuals update before the callback, and SetCallback must have been called first.
        SetMissionTab((MissionTabTypes)n);
        onTabEnter(n);
    }

    

}
