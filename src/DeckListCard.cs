/*
 * Deck list card icon that adds a leader frame, grays out cards under maintenance together with a
 * marker icon, and opens the detail dialog on the system layer.
 */
using UnityEngine;
using UnityEngine.UI;
using Revolve.Models;

public class DeckListCard : CardIconSimple
{
    // リーダーカードかのフラグ
    private bool isLeader;

	[SerializeField]
	private GameObject aceFrame = null;

    [SerializeField]
    private GameObject grayOutFrame = null;

    [SerializeField]
    private GameObject maintenanceIcon = null;

	/// <summary>
	/// Syncs the ace frame with isLeader, which stays false until SetLeader runs, so an icon never
	/// marked as leader hides the frame.
	/// </summary>
	public new void Start()
	{
		aceFrame.SetActive(this.isLeader);
		base.Start();
	}

	/// <summary>
	/// リーダーカードかをセットする
	/// </summary>
	/// <param name="isLeader">リーダーカードかのフラグ</param>
    public void SetLeader(bool isLeader)
    {
        this.isLeader = isLeader;
		aceFrame.SetActive(isLeader);
    }

    public override void SetCard(CardModel card, int type = 0)
    {
        base.SetCard(card, type);

        bool isMaintenance = card.IsMaintenance();

        this.grayOutFrame.SetActive(isMaintenance);
        this.maintenanceIcon.SetActive(isMaintenance);
    }

    public override void OpenDetailDialog()
    {
        CardDetailAction.OpenCardDetail(cardModel, null, true);
    }
}
