/*
 * Steps a title intro through SPFX triggers: spark events from the animation say whether a tap is
 * allowed and which state comes next, and a tap kicks that state's trigger. A killall event sets
 * next to End, which ends the intro at once and advances MainTransition to the title window.
 */
using System;
using Assets;
using Revolve.Utility.MonoBehaviour;
using UnityEngine;
using SPFX;
using LANLEDOR.TransitionSystem;
using UniRx;

public class TitleAnimationController : MonoBehaviour
{
    /// <summary>
    /// The values are sent as SPFX trigger numbers, so order matters: BelbelioLogo is 1, CriLogo 2,
    /// Demo 3, Title 4.
    /// </summary>
    private enum TitleAnimationState
    {
        None = 0,
        BelbelioLogo,
        CriLogo,
        Demo,
        Title,
        End
    }

    [SerializeField] SPFXInstance animationInst;
    [SerializeField] GameObject tapArea;

    private bool canTap = false;

    private TitleAnimationState next = TitleAnimationState.None;

    private CriAtomExPlayback TitleSE;

    void Start()
    {

        this.SparkEventAsObservable()
        .TakeUntilDisable(this)
        .Subscribe((x) =>
        {
            // An empty StrParam1 changes nothing here but still lets a pending End run below.
            if (!string.IsNullOrEmpty(x.StrParam1))
            {
                switch (x.StrParam1)
                {
                    case "tapng":
                        canTap = false;
                        break;

                    case "tapok":
                    // Any other non-empty label also allows a tap.
                    default:
                        canTap = true;
                        if (!string.IsNullOrEmpty(x.StrParam2))
                        {
                            next = StrToTitleAnimationState(x.StrParam2);
                        }

                        if (x.StrParam2 == "tittle")
                        {
                            TitleSE = SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_42);
                        }

                        break;
                }
            }

            if (next == TitleAnimationState.End)
            {
                this.EndAnimation();
                // Cleared so End runs only once.
                next = TitleAnimationState.None;
            }

        });
    }

    public void OnTap()
    {
        if (canTap)
        {
            // None means no state is queued, as after a tap has already used it.
            if (next == TitleAnimationState.None)
            {
                return;
            }
            if(next ==TitleAnimationState.Title)
            {
                TitleSE.Stop();
            }

            animationInst.KickTrigger((int)next);
            // Cleared so each spark event allows at most one trigger.
            next = TitleAnimationState.None;
        }
    }

    public void EndAnimation()
    {
        tapArea.SetActive(false);
        TransitionSystem.getInstance("MainTransition").advance("TitleTopWindow", false);
    }

    private TitleAnimationState StrToTitleAnimationState(string str)
    {
        switch (str)
        {
            case "belbelio_logo":
                return TitleAnimationState.BelbelioLogo;
            case "cri_logo":
                return TitleAnimationState.CriLogo;
            case "demo":
                return TitleAnimationState.Demo;
            case "title":
                return TitleAnimationState.Title;
            case "killall":
                return TitleAnimationState.End;
        }
        // Unknown labels fall back to Title, so for example "foo" kicks trigger 4.
        return TitleAnimationState.Title;
    }
}
