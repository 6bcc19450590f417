/*
 * Converts Unity's per-frame polling of the left mouse button into UniRx streams for button down,
 * button up and button held. It also publishes the cursor position as a reactive property. The
 * subjects are exposed only through AsObservable, so callers can subscribe but cannot push values.
 * OnEnable wires the streams to the Update loop each time the object is enabled.
 */
using System.Linq;
using Assets.Revolve.Scripts.Battle.View;
using Core.Data.Value;
using Revolve.Utility.MonoBehaviour;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace Revolve.Scripts.Battle
{
    /// <summary>
    /// バトル時における、マウス操作周りのモジュールを担います
    /// </summary>
    public class BattleMouseInput : SingletonMonoBehaviour<BattleMouseInput>
    {
        private readonly UniRx.Subject<UniRx.Unit> _getMouseButtonDown = new UniRx.Subject<UniRx.Unit>();
        /// <summary>
        /// AsObservable hides the Subject, so subscribers cannot call OnNext on it.
        /// </summary>
        public System.IObservable<UniRx.Unit> MouseButtonDownAsObservable { get { return _getMouseButtonDown.AsObservable(); } }

        private readonly UniRx.Subject<UniRx.Unit> _getMouseButtonUp = new UniRx.Subject<UniRx.Unit>();
        public System.IObservable<UniRx.Unit> MouseButtonUpAsObservable { get { return _getMouseButtonUp.AsObservable(); } }

        private readonly UniRx.Subject<UniRx.Unit> _getMouseButton = new UniRx.Subject<UniRx.Unit>();
        public System.IObservable<UniRx.Unit> MouseButtonAsObservable { get { return _getMouseButton.AsObservable(); } }

        private ReadOnlyReactiveProperty<UnityEngine.Vector3> _tmpMousePosition;

        private readonly UniRx.Subject<UnityEngine.Vector3> _mousePositionSubject = new UniRx.Subject<UnityEngine.Vector3>();
        public ReadOnlyReactiveProperty<Vector3> MousePositionReactiveProperty
        {
            // The property is created on first access and then cached, so every caller shares one
            // property fed by the position subject.
            get { return (_tmpMousePosition == null) ? _tmpMousePosition = _mousePositionSubject.ToReadOnlyReactiveProperty() : _tmpMousePosition; }
        }

        /// <summary>
        /// このオブジェクトがアクティブ化された際に呼ばれます
        /// </summary>
        void OnEnable()
        {
            // Button 0 is the left mouse button. TakeUntilDisable ends these three subscriptions
            // on disable, so enabling the object again does not fire each event twice.
            this.UpdateAsObservable().Where(_ => Input.GetMouseButtonDown(0)).TakeUntilDisable(this).Subscribe(x => _getMouseButtonDown.OnNext(x));
            this.UpdateAsObservable().Where(_ => Input.GetMouseButtonUp(0)).TakeUntilDisable(this).Subscribe(x => _getMouseButtonUp.OnNext(x));
            this.UpdateAsObservable().Where(_ => Input.GetMouseButton(0)).TakeUntilDisable(this).Subscribe(x => _getMouseButton.OnNext(x));
            // Input.mousePosition is given in screen pixels and is pushed into the subject every
            // frame.
            this.UpdateAsObservable().Select(_ => Input.mousePosition).Subscribe(_mousePositionSubject);
        }
    }
}
