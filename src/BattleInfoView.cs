/*
 * Shows one of two battle popups at a time, either a log panel or a monster detail panel, and
 * hides it again after a delay. Each show method first hides the other panel and fills the chosen
 * one. It then restarts the string-named "closeWait" coroutine, so only the latest timer runs, and
 * that timer ends by calling Close. OnStart hides both panels when the scene starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core.Data.Value;
using Revolve.Utility.MonoBehaviour;

public class BattleInfoView : SingletonMonoBehaviour<BattleInfoView>
{
    [SerializeField]
    private BattleLogView _battleLogView;

    [SerializeField]
    private BattleMonsterInfoView _battleMonsterInfoView;

    protected override void OnStart()
    {
        base.OnStart();

        Close();
    }

    public void ShowBattleLog(string title, string text, BattleLogView.BattleIconEnum battleIconEnum = BattleLogView.BattleIconEnum.None, BattleLogView.BattleTitleIconEnum battleTitleIconEnum = BattleLogView.BattleTitleIconEnum.None, float time = 5f)
    {
        _battleMonsterInfoView.gameObject.SetActive(false);

        _battleLogView.Show(title, text, battleIconEnum, battleTitleIconEnum);
        _battleLogView.gameObject.SetActive(true);

        // StopCoroutine by name only stops coroutines that were started by name, so both calls
        // must use the string form. This stops an earlier popup's timer from closing the new popup
        // early.
        StopCoroutine("closeWait");
        StartCoroutine("closeWait", time);
    }

    public void ShowMonsterInfo(Core.Data.Object card, float time = 5f)
    {
        _battleLogView.gameObject.SetActive(false);
        _battleMonsterInfoView.Setup(card);
        _battleMonsterInfoView.gameObject.SetActive(true);

        StopCoroutine("closeWait");
        StartCoroutine("closeWait", time);
    }

    public void Close()
    {
        _battleLogView.gameObject.SetActive(false);
        _battleMonsterInfoView.gameObject.SetActive(false);
    }

    private IEnumerator closeWait(float time)
    {
        // A time of zero or less leaves the panel open until Close is called directly.
        if (time <= 0f)
        {
            yield break;
        }

        yield return new WaitForSeconds(time);

        Close();
    }
}
