/*
 * Holds optional Text references for grave, library and health displays and a target name, with
 * one public update method for each display that runs its body only when that display's Text is
 * assigned.
 */
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatusController : MonoBehaviour
{
    [SerializeField]
    private Text graveText = null;
    [SerializeField]
    private Text libraryText = null;
    [SerializeField]
    private Text helthText = null;

    [SerializeField]
    private string targetName = "Player";

    public void UpdateGrave()
    {
        if(graveText != null)
        {

        }
    }

    public void UpdateLibrary()
    {
        if(libraryText != null)
        {

        }
    }

    public void UpdateHelth()
    {
        if(helthText != null)
        {

        }
    }
}
