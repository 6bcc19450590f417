/*
 * One title entry in the title change grid. InitTitle records the owning
 * UserTitleChangeDataController and the title, and shows either the title name or ??? for a title
 * the player lacks. A tap on an owned, unselected title asks the controller to make it current,
 * while a tap on a lacking title, or any long tap, opens a dialog with the title's unlock
 * condition. Drag and pointer-up events are also passed on to handlers found from this transform's
 * parents.
 */
using UnityEngine;
using Revolve.Models;
using Revolve.Utility.GuiImput;
using LANLEDOR.TransitionSystem;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UserTitleButtonController : SelectableObject
{
    public const string NotYetHaveTitleText = "???";

    [SerializeField]
    private GameObject normalBgImage;
    [SerializeField]
    private GameObject selectBgImage;
    [SerializeField]
    private GameObject grayOutFrame;

    private MasterTitleModel titleModel;
    public MasterTitleModel TitleModel { get { return this.titleModel; } }
    [SerializeField]
    private Text titleText;

    private bool isHave;
    private bool isSelect;

    private UserTitleChangeDataController dataController;

    public void InitTitle(UserTitleChangeDataController ctr, MasterTitleModel title, bool isHave, bool isSelect = false)
    {
        this.dataController = ctr;
        this.titleModel = title;

        this.isHave = isHave;

        //所持してないかったら条件を表示
        if (!isHave)
        {
            this.normalBgImage.SetActive(true);
            this.selectBgImage.SetActive(false);
            this.titleText.text = NotYetHaveTitleText;
        }
        else
        {
            //称号情報
            this.grayOutFrame.SetActive(false);
            this.CangeSelect(isSelect);
            this.titleText.text = this.titleModel.ModelData.Title;
        }
    }

    public override void OnTap()
    {
        // Tapping the already selected title does nothing, so ChangeUserTitle is not run twice for
        // it.
        if (this.isSelect)
        {
            //もう選んでた時のスルー
            return;
        }

        //所持してたらその称号を今の称号に
        if (isHave)
        {
            this.dataController.ChangeUserTitle(this);
        }
        else
        {
            OpenConditionDialog();
        }
    }

    public override void OnLongTap()
    {
        this.OpenConditionDialog();
    }

    private void OpenConditionDialog()
    {
        //称号の条件表示
        var message = this.titleModel.GetTitleCondition();
        TransitionSystem.openDialog("Dialog/TitleSingleButtonDialog", message);

        // These lookups read the dialog just opened, so they must follow openDialog; they replace
        // its heading and button label after the condition text is set.
        var td = TransitionSystem.GetDialogObject().GetComponent<TitleDialog>();
        td.GetTitleText().text = "称号獲得条件";
        TransitionSystem.GetDialogPositiveButtonText().text = "閉じる";


        return;
    }

    public void CangeSelect(bool isSelect)
    {
        // The two background objects are always toggled opposite each other.
        this.isSelect = isSelect;

        this.normalBgImage.SetActive(!isSelect);
        this.selectBgImage.SetActive(isSelect);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        // Each override runs the base handling first, then hands the same event data to every
        // handler of that interface that DoParentEventSystemHandler supplies from the parents.
        base.OnBeginDrag(eventData);

        FindInterface.DoParentEventSystemHandler<IBeginDragHandler>(this.transform, parent =>
        {
            parent.OnBeginDrag(eventData);
        });
    }
    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);

        FindInterface.DoParentEventSystemHandler<IDragHandler>(this.transform, parent =>
        {
            parent.OnDrag(eventData);
        });
    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        FindInterface.DoParentEventSystemHandler<IEndDragHandler>(this.transform, parent =>
        {
            parent.OnEndDrag(eventData);
        });
    }
    public override void OnInitializePotentialDrag(PointerEventData eventData)
    {
        base.OnInitializePotentialDrag(eventData);

        FindInterface.DoParentEventSystemHandler<IInitializePotentialDragHandler>(this.transform, parent =>
        {
            parent.OnInitializePotentialDrag(eventData);
        });
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        FindInterface.DoParentEventSystemHandler<IPointerUpHandler>(this.transform, parent =>
        {
            parent.OnPointerUp(eventData);
        });
    }
}
