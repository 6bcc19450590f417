/*
 * Eases the camera's position, rotation and field of view each frame toward a target pose, which
 * is either the pose recorded in Start or the pose of one CameraPositionObject entry.
 * SetCameraAsObservable runs a coroutine that picks the target through SetMoveIndex and then waits
 * until Move, called from Update, reports that position, aim and field of view have all settled.
 * In look-at mode, the rotation comes from LookAt on a smoothed point. Otherwise the rotation
 * itself is eased toward the target. The look-at point for a pose is where its view ray meets the
 * plane y = 0.
 */
using System.Collections;
using UniRx;
using System;
using UnityEngine;

namespace Assets
{
    [RequireComponent(typeof(Camera))]
    public class CameraPosition : MonoBehaviour
    {
        /// <summary>
        /// Row sizes used by incRect.
        /// </summary>
        private const float Width = 100f;
        private const float Height = 20f;
        private const float Margin = 5f;
        [SerializeField] private CameraPositionObject[] _cameraPositions;
        /// <summary>
        /// Pose recorded in Start and restored when the index is -1.
        /// </summary>
        private Vector3 _defauoltPosition;
        private Quaternion _defaultQuaternion;
        private float _defaultFov;

        /// <summary>
        /// Ground point that the starting pose looks at, used as the aim target when returning to
        /// defaults.
        /// </summary>
        private Vector3 _defaultCenterPosition;


        /// <summary>
        /// Targets that Move eases toward.
        /// </summary>
        private Vector3 _movePosition;
        private Quaternion _moveQuaternion;
        private float _moveFov;

        /// <summary>
        /// When true, rotation comes from LookAt toward _tempMoveLockAt rather than easing toward
        /// _moveQuaternion.
        /// </summary>
        private bool isSetLockAt;
        private Vector3 _moveLockAt;
        /// <summary>
        /// Smoothed point the camera actually aims at, easing toward _moveLockAt each frame; it is
        /// also drawn as a gizmo.
        /// </summary>
        private Vector3 _tempMoveLockAt;

        /// <summary>
        /// Whether the starting pose uses look-at mode; the index -1 copies this into isSetLockAt.
        /// </summary>
        private bool isSetDefaultCenter;

        [SerializeField] private float CameraMoveSpeed = 1f;
        [SerializeField] private float CameraRotateSpeed = 1f;
        [SerializeField] private float CameraFovChangeSpeed = 1f;
        [SerializeField] private float CameraLockAtMoveSpeed = 1f;

        /// <summary>
        /// True while any of position, aim or field of view is still settling; setCameraMove polls
        /// it.
        /// </summary>
        private BoolReactiveProperty _isMoveReactiveProperty = new BoolReactiveProperty(false);
        private ReadOnlyReactiveProperty<bool> _ismoveReadOnlyReactiveProperty;

        private bool IsUse;
        private Vector2 guiScreenSize = new Vector2(320f, 568f);


        private Camera _camera;
        public bool isAttackMoveCamera = true;

        public bool isCutin = true;

        public CameraPositionObject[] CameraPositions
        {
            get { return _cameraPositions; }
        }

        public ReadOnlyReactiveProperty<bool> IsMoveReadOnlyReactiveProperty
        {
            get { return _ismoveReadOnlyReactiveProperty ?? (_ismoveReadOnlyReactiveProperty = _isMoveReactiveProperty.ToReadOnlyReactiveProperty()); }
        }
        public Camera MainCamera
        {
            get { return _camera ? _camera : _camera = GetComponent<Camera>(); }
        }

        /// <summary>
        /// -1 means the starting pose; any other value is the index into _cameraPositions of the
        /// last chosen target.
        /// </summary>
        private readonly IntReactiveProperty _moveindexReactiveProperty = new IntReactiveProperty(-1);
        private ReadOnlyReactiveProperty<int> _readOnlyReactiveProperty;
        public ReadOnlyReactiveProperty<int> MoveIndexReactiveProperty
        {
            get { return _readOnlyReactiveProperty ?? (_readOnlyReactiveProperty = _moveindexReactiveProperty.ToReadOnlyReactiveProperty()); }
        }

        private void Start()
        {
            _movePosition = _defauoltPosition = transform.position;
            _moveQuaternion = _defaultQuaternion = transform.rotation;
            _moveFov = _defaultFov = MainCamera.fieldOfView;
            isSetLockAt = true;
			_moveindexReactiveProperty.Value = -1;

            var distance = transform.forward;

            // A level view never reaches y = 0, so that starting pose uses plain rotation easing
            // instead of look-at.
            if (distance.y != 0)
            {

                _moveLockAt = _tempMoveLockAt = _defaultCenterPosition = GetLockPosition();
                isSetDefaultCenter = true;
            }
            else
            {
                isSetLockAt = false;
                isSetDefaultCenter = false;
            }

            // The position objects serve only as pose holders, so their own cameras are switched
            // off; their field of view is still read.
            foreach(var camera in _cameraPositions)
				camera.MainCamera.enabled = false;
        }

        private void Update()
        {
            Move();
        }

		/// <summary>
		/// Returns a copy moved down one row: y grows by 20 + 5 = 25.
		/// </summary>
		private Rect incRect(Rect nowRect)
		{
            var test = nowRect;
			test.y += Height + Margin;
            return test;
		}

        private void OnDrawGizmosSelected()
        {
			Gizmos.color = new Color(1, 0, 0, 0.5f);
			Gizmos.DrawCube(_tempMoveLockAt, new Vector3(1, 1, 1));
		}

        private void Move()
        {
            // A speed of 0 snaps in one frame; otherwise, at speed 1 and 60 fps, t is about 0.017,
            // so each frame covers about 1.7% of the remaining gap and the position never lands
            // exactly.
            var pos = Vector3.Lerp(transform.position, _movePosition, CameraMoveSpeed == 0.0f ? 1.0f : Time.deltaTime * CameraMoveSpeed);

            transform.position = pos;

            // Because the easing only approaches the target, a 0.03 tolerance decides when it
            // counts as arrived.
            var isMovePos = Mathf.Abs((transform.position - _movePosition).magnitude) > 0.03f;

            int isMoveQuaternion = 0;
            if (isSetLockAt)
            {
                
                _tempMoveLockAt = Vector3.Lerp(_tempMoveLockAt, _moveLockAt, CameraLockAtMoveSpeed == 0.0f? 1.0f : Time.deltaTime * CameraLockAtMoveSpeed);

                transform.LookAt(_tempMoveLockAt);

                // In look-at mode, only the aim point's convergence counts toward still moving,
                // not the rotation.
                isMoveQuaternion = Mathf.Abs((_tempMoveLockAt - _moveLockAt).magnitude) > 0.03f ? 1 : 0;
            }
            else
            {
                var quaternion = Quaternion.Lerp(transform.rotation, _moveQuaternion, CameraRotateSpeed == 0.0f ? 1.0f : Time.deltaTime * CameraRotateSpeed);

                transform.rotation = quaternion;

                // Compares the angle between the rotations, so the same rotation written with
                // wrapped Euler angles, such as 359 against -1, reads as settled.
                isMoveQuaternion = Quaternion.Angle(transform.rotation, _moveQuaternion) > 0.03f ? 1 : 0;
            }

            var fov = Mathf.Lerp(MainCamera.fieldOfView, _moveFov, CameraFovChangeSpeed == 0.0f ? 1.0f : Time.deltaTime * CameraFovChangeSpeed);

            MainCamera.fieldOfView = fov;

            var isMoveFOV = Mathf.Abs(MainCamera.fieldOfView - _moveFov) > 0.03f;

            // Any one of the three still changing keeps the moving flag true.
            if ((isMovePos ? 1 : 0) + isMoveQuaternion + (isMoveFOV ? 1 : 0) > 0)
            {
                _isMoveReactiveProperty.Value = true;
            }
            else
            {
                _isMoveReactiveProperty.Value = false;
            }
        }

        private Vector3 GetLockPosition()
        {
            var distance = transform.forward;

            if (distance.y != 0)
            {
                // Example: a camera at y = 10 with forward.y = -0.5 gives ratio 20, and the point
                // 20 units ahead has y = 10 + 20 * -0.5 = 0.
                var ratio = -transform.position.y / transform.forward.y;

                var ret = transform.position + ratio * transform.forward;

                return ret;
            }
            // A horizontal view never crosses the plane, so the origin is returned.
            return Vector3.zero;
        }

        private void SetMoveIndex(int index)
        {
            if (index == -1)
            {
                // Outside look-at mode, the smoothed aim restarts from where the camera currently
                // looks, so the switch to LookAt begins from the present view.
                if(!isSetLockAt)
                _tempMoveLockAt = GetLockPosition();
                _movePosition = _defauoltPosition;
                _moveFov = _defaultFov;
                _moveQuaternion = _defaultQuaternion;
                _moveLockAt = _defaultCenterPosition;
                isSetLockAt = isSetDefaultCenter;
                _moveindexReactiveProperty.Value = -1;
            }
            else
            {
                if (!isSetLockAt)
                    _tempMoveLockAt = GetLockPosition();
                _movePosition = _cameraPositions[index].transform.position;
                _moveQuaternion = _cameraPositions[index].transform.rotation;
                _moveFov = _cameraPositions[index].MainCamera.fieldOfView;
                // The aim always restarts from the current view's ground point before easing
                // toward the new object.
                _tempMoveLockAt = GetLockPosition();
                if (_cameraPositions[index].IsLockAtObject)
                {
                    _moveLockAt = _cameraPositions[index].Lookat.position;
                    isSetLockAt = true;
                }
                else
                {
                    isSetLockAt = false;
                }
                _moveindexReactiveProperty.Value = index;
            }
            // Set at once so that setCameraMove's loop sees the move as started even before the
            // next Move runs.
            _isMoveReactiveProperty.Value = true;
        }

        public IObservable<Unit> SetCameraAsObservable(int index)
        {
            return Observable.FromCoroutine(() => setCameraMove(index));
        }

        IEnumerator setCameraMove(int index)
        {
            // An index at or past the array length completes the observable without moving.
            if (index >= _cameraPositions.Length)
                yield break;
            SetMoveIndex(index);
            while(IsMoveReadOnlyReactiveProperty.Value)
            {
                yield return 0;
            }
            // One extra frame passes after settling before completion.
            yield return 0;
        }
    }
}
