/*
 * Bobs the object up and down above its starting local position on a cosine curve, each instance
 * starting at a random phase between 0 and 360.
 */
using UnityEngine;

public class UpDownChara : MonoBehaviour {
  private float _position;
  private Vector3 _defaultPosition;
  [SerializeField, Range(0.01f, 10)] private float _speed = 1f;
  [SerializeField] private float _power = 1f;

  private void Start() {
    this._defaultPosition = this.transform.localPosition;
    this._position = UnityEngine.Random.Range(0f, 360f);
  }

  private void Update() {
    var diff = Vector3.zero;
    // The offset runs from 0 at phase 0 up to _power at phase 180, e.g. power 2 at phase 90 gives
    // 1.
    diff.y = this._power * ((1 - Mathf.Cos(Mathf.Deg2Rad * this._position)) / 2);
    this.transform.localPosition = this._defaultPosition + diff;

    // The phase advances 360/_speed degrees per second, so one full bob takes _speed seconds.
    this._position += 360f / this._speed * Time.deltaTime;
    if (this._position > 360) {
      this._position -= 360f;
    }
  }
}
