/*
 * Drives one icon in a pack-opening or reward-result sequence through named Animation clips. For a
 * card, StartPackFirstAnimation stores the card, starts the thumbnail load and plays a move clip.
 * The StartPackOpenAnimation coroutine then waits for that clip, plays the matching open clip and
 * calls the finish callback. Rewards follow the same order through SetRewardModel,
 * StartResultFirstAnimation and StartResultOpenAnimation. A tap reaches the detail callback only
 * once opening has finished.
 */
using Revolve.Models;
using Revolve.Utility.Resource;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EffectOpenIconController : SelectableObject {

  [SerializeField]
  private Image IconImage = null;
  [SerializeField]
  private GameObject AmountObject = null;
  [SerializeField]
  private Text AmountText = null;

  private bool IsSpecialOpen;
  private CardModel cardMaster;
  private RewardModel rewardModel;
  private bool isGoldBox;
  private bool isOpenFinish;

  private Action<CardModel> OpenDetailDialog;

  public CardModel GetCardMaster()
  {
    return cardMaster;
  }

  public void StartPackFirstAnimation(CardModel card, bool isSpecial, Action<CardModel> onTap)
  {
    IsSpecialOpen = isSpecial;
    cardMaster = card;
    AmountObject.SetActive(false);
    OpenDetailDialog = onTap;
    StartCoroutine(AssetBundleHelper.Card.LoadThumbSmall(card, s =>
    {
      IconImage.sprite = s;
    }));
    var anime = gameObject.GetComponent<Animation>();
    // Rarity 2 or lower, or any special open, plays the normal move; e.g. rarity 3 without special
    // plays the gold move.
    if (card.ModelData.RarityId <= 2 || isSpecial) //SSR未満
    {
      anime.Play("EffectOpenNormalMove");
    }
    else
    {
      anime.Play("EffectOpenGoldMove");
    }
  }

  public IEnumerator StartPackOpenAnimation(Action OpenFinish)
  {
    var anime = gameObject.GetComponent<Animation>();
    // Waits for whatever clip is playing, normally the move clip, to end before the open clip
    // starts.
    while (anime.isPlaying)
    {
      yield return null;
    }

    // The special flag wins over rarity, so a special card of any rarity plays the special open
    // clip.
    if (IsSpecialOpen)  //昇華
    {
      anime.Play("EffectOpenSpecialOpen");
    }
    else if (cardMaster.ModelData.RarityId <= 2) //SSR未満
    {
      anime.Play("EffectOpenNormalOpen");
    }
    else
    {
      anime.Play("EffectOpenGoldOpen");
    }

    while (anime.isPlaying)
    {
      yield return null;
    }
    isOpenFinish = true;
    OpenFinish();
  }

  public void SetRewardModel(RewardModel reward, bool gold)
  {
    rewardModel = reward;
    isGoldBox = gold;
    AmountObject.SetActive(false);
  }

  public void StartResultFirstAnimation()
  {
    StartCoroutine(AssetBundleHelper.LoadFlexible(rewardModel.ModelData.Id, s =>
    {
      IconImage.sprite = s;
    }));

    // The count text is filled only for amounts over 1; its object stays hidden until the open
    // animation ends.
    if (rewardModel.ModelData.Num > 1)
    {
      AmountText.text = rewardModel.ModelData.Num.ToString();
    }

    var anime = gameObject.GetComponent<Animation>();
    if (isGoldBox)
    {
      anime.Play("EffectOpenGoldMove");
    }
    else
    {
      anime.Play("EffectOpenNormalMove");
    }
  }

  public IEnumerator StartResultOpenAnimation(Action PlaySE, Action OpenFinish)
  {
    // Without a reward model the coroutine ends at once and OpenFinish is never called.
    if (rewardModel == null)
    {
      yield break;
    }
    var anime = gameObject.GetComponent<Animation>();
    while (anime.isPlaying)
    {
      yield return null;
    }

    if (isGoldBox)
    {
      anime.Play("EffectOpenGoldOpen");
    }
    else
    {
      anime.Play("EffectOpenNormalOpen");
    }
    // The sound callback runs just after the open clip starts, not after it ends.
    PlaySE();
    while (anime.isPlaying)
    {
      yield return null;
    }
    // Amounts over 1 reveal the count, except for the "gold" reward type.
    if (rewardModel.ModelData.Num > 1 && rewardModel.ModelData.Type != "gold")
    {
      AmountObject.SetActive(true);
    }
    isOpenFinish = true;
    OpenFinish();
  }

  public void Skip()
  {
    var anime = gameObject.GetComponent<Animation>();
    // Doubles the speed of the two move and two open clips; the special open clip keeps its speed.
    anime["EffectOpenGoldOpen"].speed = 2f;
    anime["EffectOpenNormalOpen"].speed = 2f;
    anime["EffectOpenGoldMove"].speed = 2f;
    anime["EffectOpenNormalMove"].speed = 2f;
  }

  public override void OnTap()
  {
    // Result icons never set cardMaster, so only pack icons respond, and only after their open
    // coroutine has completed.
    if (OpenDetailDialog != null && isOpenFinish && cardMaster != null)
    {
      OpenDetailDialog(cardMaster);
    }
  }
}
