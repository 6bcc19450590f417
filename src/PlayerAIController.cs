/*
 * Each frame reads the PlayerAI debug option and, only when its value changes, enables or disables
 * the assigned SampleAI component until this object is destroyed.
 */
using Assets.Revolve.Scripts.Battle.AI;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class PlayerAIController : MonoBehaviour
{
    [SerializeField] private SampleAI _sampleAi;

    private void Start()
    {
        this.UpdateAsObservable()
            .Select(_ => SROptions.Current.PlayerAI)
            .DistinctUntilChanged()
            .TakeUntilDestroy(this.gameObject)
            .Subscribe(x => _sampleAi.enabled = x)
            .AddTo(this);
    }
}
