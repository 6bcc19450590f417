/*
 * Account transfer dialog that exposes the player id and transfer code typed into its two input
 * fields.
 */
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 引き継ぎダイアログ
/// </summary>
public class TransferDialog : Dialog
{
    [SerializeField]
    private InputField playerIdInput;

    [SerializeField]
    private InputField transferCodeInput;

    public string GetPlayerIdInputValue()
    {
        return playerIdInput.text;
    }

    public string GetTransferCodeInputValue()
    {
        return transferCodeInput.text;
    }
}
