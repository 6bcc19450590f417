/*
 * Singleton that carries a finished battle's outcome to later code: the enemy data, turn and
 * continue counts, result and end type, battle mode and the engine's log lines. It holds values
 * only.
 */
using System;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using System.Collections.Generic;

namespace Revolve.DataContainer
{
     public class ResultDataContainer : SingletonMonoBehaviour<ResultDataContainer>
     {
          public BattleUserDataModel EnemyData;
          public int BattleTurn;
          public int ContinueCount;
          public GameEngine.GameResultEnum BattleResult { get; set; }
          public GameEngine.ButtleEndTypeEnum BattlEndType { get; set; }
          public BattleDataContainer.BattleModeEnum BattleMode { get; set; }
          public List<String> GameEngineLog { get; set; }
     }
}
