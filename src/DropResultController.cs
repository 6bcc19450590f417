/*
 * Builds the drop-reward panel of the result screen and plays its reveal sequence. SetDropResult
 * creates one icon per reward, rare ones first, and keeps them in two lists. The OpenAnimation
 * coroutine walks those lists, opening rare icons one at a time and then every normal icon
 * together. OnTap either cuts the running sequence short or hands control back to the
 * ResultDataController set through SetDataController.
 */
using Revolve.Utility.MonoBehaviour;
using Assets;
using Revolve.DataContainer;
using Revolve.Models;
using System.Collections;
using System.Collections.Generic;
using LANLEDOR.List;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

public class DropResultController : MonoBehaviour
{
    [SerializeField] private TileList dropResultContent;

    [SerializeField] private ResultQuestInfo resultQuestInfo;

    [SerializeField] private Text rewardGoldText;

    private ResultDataController dataController;

    /// <summary>
    /// Seconds waited before each rare icon opens, and once more before the normal ones. OnTap sets
    /// it to zero, and it stays zero for this component afterwards.
    /// </summary>
    public float OpenTime = 1f;

    private bool isAnimation;

    private bool isFirstAnimation;

    private Coroutine animationCoroutine;

    private List<EffectOpenIconController> rareDropReard = new List<EffectOpenIconController>();

    private List<EffectOpenIconController> normalDropReard = new List<EffectOpenIconController>();

    public void SetDropResult(List<RewardModel> dropRewards, List<RewardModel> rareDropRewards, QuestCommonData quest,
        int rewardGold)
    {
        resultQuestInfo.SetQuest(quest);
        rewardGoldText.text = rewardGold.ToString();
        GameObject effectPrefab = TransitionSystemLoader.load<GameObject>("Common/EffectOpenIcon");
        // Rare rewards are added before normal ones, so they take the first slots in the tile
        // list.
        foreach (var rareDropReward in rareDropRewards)
        {
            GameObject obj = Instantiate(effectPrefab);
            EffectOpenIconController effect = obj.GetComponent<EffectOpenIconController>();
            effect.SetRewardModel(rareDropReward, true);
            effect.transform.localScale = new Vector2(0.8f, 0.8f);
            rareDropReard.Add(effect);
            dropResultContent.AddItem(obj);
        }

        foreach (var dropReward in dropRewards)
        {
            GameObject obj = Instantiate(effectPrefab);
            EffectOpenIconController effect = obj.GetComponent<EffectOpenIconController>();
            effect.SetRewardModel(dropReward, false);
            effect.transform.localScale = new Vector2(0.8f, 0.8f);
            normalDropReard.Add(effect);
            dropResultContent.AddItem(obj);
        }

        // Runs once, after every icon is in, so the scroll area fits the whole set.
        dropResultContent.ResizeScrollArea();
    }

    public void SetDataController(ResultDataController controller)
    {
        dataController = controller;
    }

    public void StartOpen()
    {
        isAnimation = true;
        isFirstAnimation = true;

        animationCoroutine = StartCoroutine(OpenAnimation());
    }

    private IEnumerator OpenAnimation()
    {
        // Every icon starts its first animation in the same frame, before any of them opens.
        foreach (var rare in rareDropReard)
        {
            rare.StartResultFirstAnimation();
        }

        foreach (var normal in normalDropReard)
        {
            normal.StartResultFirstAnimation();
        }

        float t = 0.0f;

        // Each rare icon waits a full OpenTime before opening. With OpenTime 1 and two rare
        // rewards, they open near 1 s and 2 s and the normal icons near 3 s. With no rare rewards,
        // the normal icons open after a single wait.
        foreach (var rare in rareDropReard)
        {
            t = 0.0f;
            while (t < OpenTime)
            {
                t += Time.deltaTime;
                yield return null;
            }

            StartCoroutine(rare.StartResultOpenAnimation(() =>
            {
                SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_35);
            }, () => { }));
        }

        isFirstAnimation = false;

        t = 0.0f;
        while (t < OpenTime)
        {
            t += Time.deltaTime;
            yield return null;
        }

        int max = normalDropReard.Count;

        // All normal icons start opening in the same frame, and only the first passes the sound
        // callback, so one sound plays for the whole batch.
        for (int i = 0; i < max; i++)
        {
            if (i == 0)
            {
                StartCoroutine(normalDropReard[i].StartResultOpenAnimation(() =>
                {
                    SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_34);
                }, () => { }));
            }
            else
            {
                StartCoroutine(normalDropReard[i].StartResultOpenAnimation(() => { }, () => { }));
            }
        }

        // Cleared once every open animation has been started, not when they finish, so a later tap
        // moves on instead of skipping.
        isAnimation = false;
    }

    public void OnTap()
    {
        // A zero OpenTime makes each remaining wait loop in OpenAnimation end at its next check,
        // while Skip is sent to every icon.
        if (isAnimation)
        {
            OpenTime = 0.0f;
            foreach (var rare in rareDropReard)
            {
                rare.Skip();
            }

            foreach (var normal in normalDropReard)
            {
                normal.Skip();
            }
        }
        else
        {
            dataController.NextStep();
        }
    }
}
