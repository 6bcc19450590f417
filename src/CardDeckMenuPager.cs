/*
 * Builds one page marker for each deck and highlights the marker of the deck currently on screen.
 * Two UniRx value-change observers poll the deck list controller each frame. The first waits for
 * the first non-null DeckList and, because of Take(1), creates the markers only once, in list
 * order. The second runs on each change of the slide index: it clears every marker, then selects
 * the one at that index. Update keeps every marker's local z at zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Revolve.Models;

//デッキページャー
public class CardDeckMenuPager : MonoBehaviour {

    //マーカーのプレファブ
    [SerializeField]
    private GameObject makerPrefab;
    //デッキリストマネタ
    [SerializeField]
    private CardDeckMenuDataController cardDeckMenu;

    //マーカーリスト
    private List<CardDeckMenuPagerMarker> markerList = new List<CardDeckMenuPagerMarker>();

    // Use this for initialization
    void Start() {

        //オブザーバー登録
        this.ObserveEveryValueChanged(_ => cardDeckMenu.DeckList)
        .Where(x => x != null)
        .Take(1)
        .Subscribe(deckList => {

            // One marker is made per deck, in list order, so a marker's position in markerList
            // equals its deck's index in the slide; the index observer below relies on this.
            for(int i = 0; i < deckList.Count; ++i) {

                //マーカーをOBJ化し、プレファブを挿入するように
                GameObject marker = Instantiate(makerPrefab);
                //親子関係をセット
                marker.transform.SetParent(transform);
                //ポジション、スケールを調整
                marker.transform.position = Vector3.zero;
                // SetParent keeps the world transform by default, so the parent's scale would
                // otherwise carry into the marker; resetting localScale to one undoes that.
                marker.transform.localScale = Vector3.one;
                //マーカーリストにマーカーを保存しておく、スライドの際に使用します
                markerList.Add(marker.GetComponent<CardDeckMenuPagerMarker>());
            }
        });

        //カレントのインデックスを監視
        this.ObserveEveryValueChanged(_ => cardDeckMenu.DeckSlide.GetIndex())
        .Subscribe(index => {

            //全てのマーカーを非選択に
            foreach (CardDeckMenuPagerMarker marker in markerList) {
                // Clearing every marker first means at most one marker is selected after each
                // index change.
                marker.SetActive(false);
            }

            //カレントデッキのマーカーを選択
            if (index < markerList.Count) {
                // An index of markerList.Count or more selects nothing; for example, index 0 with
                // no markers built yet leaves all markers off.
                markerList[index].SetActive(true);
            }
        });
    }

    //更新
    public void Update() {

        // This runs every frame, so any z offset the layout gives a marker is removed again on the
        // next frame.
        foreach (var chidl in markerList) {

            //z軸を修正
            var pos = chidl.transform.localPosition;

            // Only z is overwritten; x and y stay as the layout placed them.
            chidl.transform.localPosition = new Vector3(pos.x, pos.y, 0);
        }
    }
}
