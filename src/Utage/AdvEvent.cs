using UnityEngine;
using UnityEngine.Events;

namespace Utage
{
    // AdvEngineを引数にとるイベント
    [System.Serializable]
    public class AdvEvent : UnityEvent<AdvEngine> { }
}
