/*
 * Removes its cube through the CubeCreater singleton after 30 seconds alive, or once it falls to a
 * y of -10 or below, whichever comes first.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class CubeObject : MonoBehaviour
{
    private CompositeDisposable dispo = new CompositeDisposable();

    private void Start()
    {
        // 30秒経過したら削除
        var timerLive = Observable.Timer(System.TimeSpan.FromSeconds(30))
            .TakeUntilDestroy(gameObject)
            .First()
            .Subscribe(_ =>
            {
                CubeCreater.Instance.RemoveCube(gameObject);
            });

        //y座標が一定以下になったら削除
        var positionDisposable = this.UpdateAsObservable().Where(_ => transform.position.y <= -10).TakeUntilDestroy(gameObject).First().Subscribe(_ =>
        {
            CubeCreater.Instance.RemoveCube(gameObject);
        });

        dispo.Add(timerLive);
        dispo.Add(positionDisposable);
    }

    private void OnDestroy()
    {
        // Ends both watchers when the cube is destroyed, so the one that did not fire cannot call
        // RemoveCube afterwards.
        dispo.Dispose();
    }
}
