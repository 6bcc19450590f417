using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;

/// <summary>
/// Card tile on the ace edit screen; the selection state lives here, but the choice is made by the
/// parent controller.
/// </summary>
public class LeaderEditCard : CardIconSimple {

	[SerializeField] protected GameObject selectFrame;

	protected bool isSelect = false;

	private CardDeckLeaderEditDataController dataController;

	/// <summary>
	/// 選択中かどうか
	/// </summary>
	/// <value><c>true</c> if this instance is select; otherwise, <c>false</c>.</value>
	public bool IsSelect
	{
		get { return isSelect; }
	}


	public virtual void OnSelect() {
		isSelect = true;
		selectFrame.SetActive (true);
	}

	public virtual void OnUnSelect() {
		isSelect = false;
		selectFrame.SetActive (false);
	}

	/* タップしたとき */
	public override void OnTap ()
	{
		// Needs SetDataController to have run first, which Open does for every tile it creates.
		this.dataController.SetLeaderCard (this);
	}

	/// <summary>
	/// 親のデータコントローラーをセットする
	/// </summary>
	/// <param name="ctr">Ctr.</param>
	public void SetDataController(CardDeckLeaderEditDataController ctr) {
		this.dataController = ctr;
	}
}
