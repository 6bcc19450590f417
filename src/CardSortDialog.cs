/*
 * Holds the current card sort option and broadcasts each change to subscribers through a UniRx
 * subject.
 */
using Revolve.Models;
using LANLEDOR.TransitionSystem;
using UniRx;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CardSortDialog : Dialog {
    // 現在のカードソートパターン
	private CardModel.SortOption sortOption;

    // カードのソート条件が変更されたことを通知するSubject
    private Subject<CardModel.SortOption> sortOptionChangeStream = new Subject<CardModel.SortOption>();

    /// <summary>
    /// 現在のカードソートパターンを返す
    /// </summary>
    public CardModel.SortOption SortOption {
		get {
			return this.sortOption;
		}
	}

    /// <summary>
    /// Sortパターンをセットする
    /// </summary>
    /// <param name="sort"></param>
    public void SetSortOption(CardModel.SortOption sort)
    {
        this.sortOption = sort;
        // Emits on every call, even when the option is unchanged, so subscribers may receive
        // repeated values.
        this.sortOptionChangeStream.OnNext(this.sortOption);
    }
    /// <summary>
    /// ソート条件の変更通知
    /// </summary>
    /// <returns>ストリーム</returns>
    public IObservable<CardModel.SortOption> SortOptionChangeAsObservable()
    {
        // AsObservable hides the subject, so subscribers can listen but cannot push values
        // themselves.
        return this.sortOptionChangeStream.AsObservable();
    }
}
