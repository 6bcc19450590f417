/*
 * Fills a card view from card data and switches it between its front and back. Every UI reference
 * is checked for null, so a view can leave out any of its name, text, image, star, cost, power or
 * element parts. Setup writes the name, level, power, element, thumbnail and both effect texts.
 * Reset clears the texts and image and hides the object. ShowSurface and SetIndex track which face
 * is up and where the card sits among its siblings.
 */
using UnityEngine;
using UnityEngine.UI;

using Revolve.Utility.MonoBehaviour;

using Core.Data.Value.Enum;

/// <summary>
/// UIのカードを管理するコントローラ
/// </summary>
public class UICardController : MonoBehaviour
{
    #region プロパティ
    /// <summary>
    /// カード名
    /// </summary>
    [SerializeField]
    protected Text cardName;

    /// <summary>
    /// 陽霊効果
    /// </summary>
    [SerializeField]
    protected Text anima;

    /// <summary>
    /// ギミック効果
    /// </summary>
    [SerializeField]
    protected Text gimmick;

    /// <summary>
    /// カード絵
    /// </summary>
    [SerializeField]
    protected Image image;

    /// <summary>
    /// パワー
    /// </summary>
    [SerializeField]
    protected Text power;

    /// <summary>
    /// 属性
    /// </summary>
    [SerializeField]
    protected Text element;

    /// <summary>
    /// レアリティ
    /// </summary>
    [SerializeField]
    protected GameObject[] rare;

    /// <summary>
    /// コスト
    /// </summary>
    [SerializeField]
    protected Text cost;

    /// <summary>
    /// Shown when the card is face down; ShowSurface keeps it opposite to cardFront.
    /// </summary>
    [SerializeField]
    protected GameObject cardBack;

    [SerializeField]
    protected GameObject cardFront;

    /// <summary>
    /// ShowSurface sets this to true when the front is showing; because it is public, other code
    /// can also change it without switching faces.
    /// </summary>
    public bool IsActiveCard;

    /// <summary>
    /// インデックス
    /// </summary>
    public int Id { get; private set; }
    #endregion

    #region メソッド
    /// <summary>
    /// 表かどうかを変更する
    /// </summary>
    /// <param name="front"></param>
    public virtual void ShowSurface(bool front)
    {
        // When front is true, the front is shown and the back hidden, and otherwise the reverse; a
        // missing face object is skipped and the flag is still updated.
        if (front)
        {
            if (cardFront != null)
            {
                cardFront.SetActive(true);
            }
            if (cardBack != null)
            {
                cardBack.SetActive(false);
            }
        }
        else
        {
            if (cardFront != null)
            {
                cardFront.SetActive(false);
            }

            if (cardBack != null)
            {
                cardBack.SetActive(true);
            }
        }

        IsActiveCard = front;
    }

    /// <summary>
    /// インデックスをセットする
    /// </summary>
    /// <param name="id">インデックス</param>
    public virtual void SetIndex(int id)
    {
        Id = id;

        // Moving the transform to the same index keeps Id in step with the card's order among its
        // siblings, and later siblings are drawn on top.
        transform.SetSiblingIndex(id);
    }
    #endregion

    #region 初期化
    /// <summary>
    /// カードデータを登録する
    /// </summary>
    /// <param name="card">カードデータ</param>
    public void Setup(Revolve.Card.CardData card)
    {
        // カード名を表示
        if (cardName != null)
        {
            cardName.text = card.Name;
        }

        // カードレベル
        SetLevel(card.Level);

        int p = card.Power;

        // パワー
        if (power != null)
        {
            power.text = string.Format("{0}", p);
        }

        // The colour is reset to white on every Setup so any colour applied earlier does not carry
        // over.
        if (power != null)
        {
            power.color = Color.white;
        }

        // 属性
        SetElement(card.Element);

        // 画像
        string url = string.Format("ThumbSmall/{0}", card.ImageId);

        if (image != null)
        {
            // The sprite comes from the ImagePool by the path ThumbSmall/ plus the image id; for
            // example, image id 12 gives ThumbSmall/12.
            image.sprite = SingletonMonoBehaviour<ImagePool>.Instance.GetSprite(url);
        }

        // 陽霊効果説明文
        var animaDescription = card.AnimaDesc;

        // A null description clears the text so a previous card's effect does not remain.
        if (animaDescription != null)
        {
            if (anima != null)
            {
                anima.text = animaDescription;
            }
        }
        else
        {
            if (anima != null)
            {
                anima.text = string.Empty;
            }
        }

        // ギミック説明文
        var gimmickDescription = card.GimmickDesc;

        if (gimmickDescription != null)
        {
            if (gimmick != null)
            {
                gimmick.text = gimmickDescription;
            }
        }
        else
        {
            if (gimmick != null)
            {
                gimmick.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// カードレベルをセットする
    /// </summary>
    /// <param name="level">レベル</param>
    protected virtual void SetLevel(int level)
    {
        // レベルを星で表示
        if (rare != null)
        {
            for (var i = 0; i < rare.Length; i++)
            {
                // Stars are turned on by position: level 3 with five stars shows the first three,
                // and a level of zero or less shows none.
                rare[i].SetActive((i < level));
            }
        }

        // コストに表示させる
        if (cost != null)
        {
            cost.text = level.ToString();
        }
    }

    /// <summary>
    /// カードの属性を登録する
    /// </summary>
    /// <param name="index">属性</param>
    protected virtual void SetElement(int index)
    {
        if (this.element != null)
        {
            // The element number goes through the Element value type to get its display text.
            var element = new Element(index);

            this.element.text = element.ValueToString();
        }
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public virtual void Reset()
    {
        // Only the name, power, effect texts and image are cleared; the stars, cost and element
        // keep their values until the next Setup.
        if (cardName != null)
        {
            cardName.text = string.Empty;
        }

        if (power != null)
        {
            power.text = string.Empty;
        }

        if (anima != null)
        {
            anima.text = string.Empty;
        }

        if (gimmick != null)
        {
            gimmick.text = string.Empty;
        }

        if (image != null)
        {
            image.sprite = null;
        }

        gameObject.SetActive(false);
    }
    #endregion
}
