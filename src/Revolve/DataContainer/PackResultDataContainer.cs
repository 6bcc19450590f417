/*
 * Singleton holder for the outcome of opening a pack: the pack kind, which effect tier to show,
 * the card strings obtained and a list of integer indices. It only stores values that other code
 * sets and reads.
 */
using System.Collections.Generic;
using UnityEngine;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;

namespace Revolve.DataContainer
{
    class PackResultDataContainer : SingletonMonoBehaviour<PackResultDataContainer>
    {
        public enum PackType
        {
            /// <summary>
            /// Explicit values keep each member's number fixed even if members are reordered.
            /// </summary>
            FreePack = 0,
            FreeBox = 1,
            SharePack = 2,
            ShareBox = 3,
            ShareHalf = 4,
        }
        public PackType ResultType { get; set; }
        public enum EffectTypes
        {
            NormalEffect = 0,
            GoldEffect = 1,
            RainbowEffect = 2,
            SpecialEffect = 3,
        }
        public EffectTypes EffectType { get; set; }
        public List<string> GetCards { get; set; }
        public List<int> ChangeIndices { get; set; }

    }

}
