/*
 * Passes a button tap to the ResultDataController set by SetDataController, which must be set
 * before any tap; OnTap does nothing.
 */
using UnityEngine;

public class ExResultController : MonoBehaviour
{
    private ResultDataController dataController;

    public void SetDataController(ResultDataController controller)
    {
        this.dataController = controller;
    }

    /// <summary>
    /// ボタン操作.
    /// </summary>
    public void OnButtonTap()
    {
        dataController.NextStep();        
    }

    public void OnTap()
    {
    }
}
