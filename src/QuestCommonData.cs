/*
 * Plain field container describing one quest for QuestCommonButton and its callbacks.
 */
using Revolve.Models;
using UnityEngine;

public class QuestCommonData
{
    public string QuestId;
    public string QuestNo;
    public string QuestName;

    // ソート用の値を持つ
    public int SortNumber;

    // パートナー戦の時のみ使用
    public QuestDeckModel UserDeckModel;
    public QuestDeckModel EnemyDeckModel;

    public QuestDifficultModel Difficult;
    /// <summary>
    /// QuestCommonButton treats a null Cpu, and StartAdv and EndAdv both being empty, as special
    /// cases when setting up the ADV button.
    /// </summary>
    public PartnerDataModel Cpu;

    public string CpuCostumeId;

    // アドベンチャー
    public string StartAdv;
    public string EndAdv;
    // 報酬関係
    public RewardModel FirstClearReward;
    public RewardModel MainClearReward;

    // 背景情報
    public string Bg;
    public string Bgm;

    // バトル中のT/E
    public int UserShuffle;
    public int EnemyShuffle;
}
