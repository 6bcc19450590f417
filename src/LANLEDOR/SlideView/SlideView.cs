/*
 * Shows one view at a time in a horizontal paged strip. The current view is kept in center, and
 * visited views sit in a left stack and a right stack. Only the top of each stack is active and
 * placed one container width away. Views are built lazily through the GetViewPrefab callback and
 * handed to SetViewObject; Start builds index 0 and its neighbours. In Drag state, pointer events
 * move the visible views; OnRelease picks a direction and stop limit, and in Slide state Update
 * animates, then rotates the stacks and loads the next neighbour. SlideLeft, SlideRight and
 * SlideIndex start the same animation from code.
 */
namespace LANLEDOR.SlideView
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.EventSystems;

	/// <summary>
	/// スライドビュー
	/// このコンポーネントを使用するには、ビューとなる物体がRectTransformであり、
	/// アンカーが左上になっている必要があります
	/// </summary>
	public class SlideView : MonoBehaviour,
		// スライド開始通知
		IBeginDragHandler,
		// スライド中通知
		IDragHandler,
		// スライド終わり通知
		IEndDragHandler,
		// 準備ができたら通知
		IInitializePotentialDragHandler,
		// マウスが外れた時
		IPointerExitHandler
	{
		/// <summary>
		/// ビューを取得する関数を代入するための
		/// デリゲート
		/// </summary>
		public delegate GameObject DelegateGetViewPrefab( int i );
		/// <summary>
		/// Returns the prefab for a view index, or null when no view exists there. If none was
		/// assigned, Awake puts in a lambda that returns null, so later calls make no null check.
		/// </summary>
		private DelegateGetViewPrefab getViewPrefab = null;

		/// <summary>
		/// ロードしたビューを受け取るための
		/// デリゲート
		/// </summary>
		public delegate void DelegateSetViewObject( int i, GameObject gameObject );
		/// <summary>
		/// Optional. Receives each view right after Instantiate and before SetParent, together with
		/// its index.
		/// </summary>
		private DelegateSetViewObject setViewObject = null;

		/// <summary>
		/// ビューが切り替わった時の通知受け取り関数用デリゲート
		/// </summary>
		public delegate void DelegateOnChangeView( int i );
		private DelegateOnChangeView onChangeView = null;
		/// <summary>
		/// Raised with the new displayIndex at Start and after every completed one-view step,
		/// including the intermediate steps of a SlideIndex skip.
		/// </summary>
		public DelegateOnChangeView OnChangeView { get { return this.onChangeView; } set { this.onChangeView = value; } }

		/// <summary>
		/// デリゲートLeftEnd用
		/// </summary>
		public delegate void DelegateOnEvent();
		private DelegateOnEvent onLeftEnd = null;
		/// <summary>
		/// Raised when no view exists left of the current one, both at Start and after a step to
		/// the left neighbour.
		/// </summary>
		public DelegateOnEvent OnLeftEnd { get { return this.onLeftEnd; } set { this.onLeftEnd = value; } }
		private DelegateOnEvent onRightEnd = null;
		public DelegateOnEvent OnRightEnd { get { return this.onRightEnd; } set { this.onRightEnd = value; } }

		/// <summary>
		/// デリゲートOnMiddle用
		/// </summary>
		private DelegateOnEvent onMiddle = null;
		/// <summary>
		/// Raised when views exist on both sides after Start or a step. isMiddle is cleared only
		/// inside the end-handler null checks, so this also fires at an end whose handler is null.
		/// </summary>
		public DelegateOnEvent OnMiddle { get { return this.onMiddle; } set { this.onMiddle = value; } }

		/// <summary>
		/// SlideIndexで移動させた時の通知用
		/// </summary>
		public DelegateOnEvent OnEndSkip = null;

		/// <summary>
		/// 表示しているビュー(センターオブジェクト)
		/// </summary>
		private GameObject center = null;
		/// <summary>
		/// 左側のビュー積む
		/// </summary>
		private Stack<GameObject> leftStack = null;
		/// <summary>
		/// 右側のビューを積む
		/// </summary>
		private Stack<GameObject> rightStack = null;

		/// <summary>
		/// 移動する速度の上限
		/// </summary>
		[SerializeField]
		private float maxVelocity = 50.0f;

		/// <summary>
		/// ドラッグ中、最大何ピクセル移動するか
		/// </summary>
		private float accelerationLimit = 0.0f;

		/// <summary>
		/// スライド開始する速度
		/// </summary>
		[SerializeField]
		private float thresholdVelocity = 20.0f;

		/// <summary>
		/// スライドした長さ
		/// </summary>
		private float slideLength = 0.0f;

		/// <summary>
		/// 画面幅に対して何%スライドしたら
		/// 自動スライドするか
		/// </summary>
		[SerializeField]
		private float thresholdLengthPerWidth = 0.5f;

		/// <summary>
		/// 自動スライド開始する長さ
		/// </summary>
		private float thresholdSlideLength = 0.0f;

		/// <summary>
		/// スクロールする速度
		/// </summary>
		[SerializeField]
		private float acceleration = 5.0f;

		/// <summary>
		/// 現在の速度
		/// </summary>
		private Vector3 scrollVelocity = Vector3.zero;

		/// <summary>
		/// スライドするか
		/// </summary>
		private bool advance = false;

		/// <summary>
		/// トランジション制御用
		/// </summary>
		private enum State
		{
			Idle,   /// アイドル状態
			Drag,   /// ドラッグ中
			Slide,  /// スライド中
		}
		/// <summary>
		/// Idle goes to Drag in OnTouch. Drag goes to Slide or Idle in OnRelease. Idle goes to
		/// Slide in Slide(). Slide goes back to Idle in Update once the stop limit is reached.
		/// </summary>
		private State state = State.Idle;

		/// <summary>
		/// スライドしている方向
		/// </summary>
		public enum SlideDirection
		{
			Left,    /// 左
			Right,   /// 右
			Invalid, /// 無効
		}
		/// <summary>
		/// Left moves views toward negative x to reveal the right neighbour, and Right does the
		/// opposite. Invalid means no movement, which OnRelease turns into Idle.
		/// </summary>
		private SlideDirection slideDirection = SlideDirection.Invalid;
		/// <summary>
		/// タッチ切る前の保持変数
		/// </summary>
		private Vector2 preEventPosition = Vector2.zero;

		/// <summary>
		/// 現在表示しているものの番号
		/// </summary>
		private int displayIndex = 0;
		/// <summary>
		/// Changes only in Update when a step completes, so during a slide it still reads the old
		/// index.
		/// </summary>
		public int DisplayIndex { get { return this.displayIndex; } }

		/// <summary>
		/// SlideIndexで移動させている時のフラグ
		/// </summary>
		private bool isSkip = false;

		/// <summary>
		/// 移動先のIndex
		/// </summary>
		private int targetIndex = 0;

		void Awake()
		{
			// The stacks hold every view visited on each side. Views are never destroyed here,
			// only deactivated once buried under another.
			this.leftStack = new Stack<GameObject>();
			this.rightStack = new Stack<GameObject>();

			RectTransform rectTransform = (RectTransform)base.transform;
			// The explicit cast above throws without a RectTransform. With a 640-wide container
			// and the default 0.5 this gives 320; it is computed once, so later size changes are
			// not picked up.
			this.thresholdSlideLength = rectTransform.rect.width * this.thresholdLengthPerWidth;

			if ( this.getViewPrefab == null ) {
				this.getViewPrefab = (i)=>{ return null; };
			}
		}

		/// <summary>
		/// ビューの取得から生成までを行う
		/// </summary>
		void Start()
		{
			// displayIndex is still 0 here, since only Update changes it. GetViewPrefab must be
			// assigned before this runs.
			RectTransform rectTransform = (RectTransform)base.transform;

			// 基準となるビューの取得
			GameObject obj = this.getViewPrefab( this.displayIndex );
			// With no view at index 0, center stays null, which keeps OnTouch from ever leaving
			// Idle, and nothing else is built.
			if ( obj != null ) {
				// 基準となるビューを生成
				this.center = GameObject.Instantiate( obj );

				// ロードしたビューを受け取る
				if ( setViewObject != null ) {
					setViewObject( this.displayIndex, this.center );
				}

				// worldPositionStays false keeps the prefab's own local layout inside the
				// container.
				this.center.transform.SetParent( this.transform, false );

				// ヒエラルキーでわかるようにしておく
				this.center.name = this.displayIndex.ToString();

				// ビューが切り替わった
				if ( this.onChangeView != null ) {
					this.onChangeView( this.displayIndex );
				}

				bool isMiddle = true;
				// 左側のビューを取得
				int index = this.displayIndex - 1;
				obj = this.getViewPrefab( index );
				if ( obj != null ) {
					GameObject work = GameObject.Instantiate( obj );

					// ロードしたビューを受け取る
					if ( setViewObject != null ) {
						setViewObject( index, work );
					}

					// ヒエラルキーでわかるようにしておく
					work.name = index.ToString();

					work.transform.SetParent( this.transform, false );
					RectTransform rectTransform2 = (RectTransform)work.transform;
					// Shifts the view one container width left of where the prefab puts it, e.g. x
					// 0 becomes -640 for a 640-wide container.
					rectTransform2.localPosition += new Vector3( -rectTransform.rect.width , 0.0f );

					this.leftStack.Push( work );
				} else {
					// 左のビューが無い
					if ( this.onLeftEnd != null ) {
						this.onLeftEnd();
						isMiddle = false;
					}
				}

				// 右側のビューを取得
				index = this.displayIndex + 1;
				obj = this.getViewPrefab( index );
				if ( obj != null ) {
					GameObject work = GameObject.Instantiate( obj );

					// ロードしたビューを受け取る
					if ( setViewObject != null ) {
						setViewObject( index, work );
					}

					// ヒエラルキーでわかるようにしておく
					work.name = index.ToString();

					work.transform.SetParent( this.transform, false );
					RectTransform rectTransform2 = (RectTransform)work.transform;
					rectTransform2.localPosition += new Vector3( rectTransform.rect.width , 0.0f );

					this.rightStack.Push( work );
				} else {
					// 右のビューが無い
					if ( this.onRightEnd != null ) {
						this.onRightEnd();
						isMiddle = false;
					}
				}

				// 両隣ある場合はMiddle
				if ( isMiddle ) {
					if ( this.onMiddle != null ) {
						this.onMiddle();
					}
				}
			}

			// Set even when no view was built, so it only marks that Start has finished.
			this.isStartEnd = true;
		}

		/// <summary>
		/// ドラッグ後の処理
		/// </summary>
		void Update()
		{
			// スライド中は自動的に移動する
			if ( this.state == State.Slide ) {
				// スライドできるか
				if ( this.advance ) {
					// advance means moving on to the neighbour. Speed grows by acceleration each
					// frame up to maxVelocity, and the slide stops once center's offsetMax.x
					// reaches accelerationLimit, which was taken from the container's offsetMin.x.
					RectTransform rectTransform = (RectTransform)this.center.transform;

					if ( this.slideDirection == SlideDirection.Left ) {
						if ( -this.maxVelocity < this.scrollVelocity.x ) {
							this.scrollVelocity.x = this.scrollVelocity.x - this.acceleration;
						}

						// 移動量を越えたら
						if ( ( rectTransform.offsetMax.x <= this.accelerationLimit ) ) {
							// スキップ動作中か
							if ( this.isSkip ) {
								// 目的地に到着したか
								if ( ( this.displayIndex + 1 ) == this.targetIndex ) {
									// displayIndex is incremented only after this frame, so +1
									// equal to the target means this step lands on it, e.g. a skip
									// from 0 to 3 ends on the step that starts at 2.
									this.isSkip = false;
									this.targetIndex = 0;
									this.scrollVelocity = Vector3.zero;
									if ( OnEndSkip != null ) {
										OnEndSkip();
									}
								}
							} else {
								// Outside a skip the speed is reset. A skip not yet at its target
								// keeps scrollVelocity, so its next step starts already at speed.
								this.scrollVelocity = Vector3.zero;
							}
							this.state = State.Idle;
						} else {
							// 移動量制限を越えないようにする
							if ( ( rectTransform.offsetMax.x + this.scrollVelocity.x ) < this.accelerationLimit ) {
								// Shortens the last move so center lands exactly on the limit.
								// With offsetMax.x 30, limit 0 and velocity -50, 30 - 50 = -20 <
								// 0, so velocity becomes -30; the next frame sees 0 and stops.
								this.scrollVelocity.x = this.accelerationLimit - rectTransform.offsetMax.x;
							}
						}
					} else if( this.slideDirection == SlideDirection.Right ) {
						if ( this.maxVelocity > this.scrollVelocity.x ) {
							this.scrollVelocity.x = this.scrollVelocity.x + this.acceleration;
						}

						// 移動量を越えたら
						if ( ( rectTransform.offsetMin.x >= this.accelerationLimit ) ) {
							// スキップ動作中か
							if ( this.isSkip ) {
								// 目的地に到着したか
								if ( ( this.displayIndex - 1 ) == this.targetIndex ) {
									// Mirror of the left case: displayIndex - 1 equals the target
									// on the final step.
									this.isSkip = false;
									this.targetIndex = 0;
									this.scrollVelocity = Vector3.zero;
									if ( OnEndSkip != null ) {
										OnEndSkip();
									}
								}
							} else {
								this.scrollVelocity = Vector3.zero;
							}
							this.state = State.Idle;
						} else {
							// 移動量制限を越えないようにする
							if ( ( rectTransform.offsetMin.x + this.scrollVelocity.x ) > this.accelerationLimit ) {
								// Same exact landing as the left case, using offsetMin.x.
								this.scrollVelocity.x = this.accelerationLimit - rectTransform.offsetMin.x;
							}
						}
					}
				}
				// 移動量以下
				else {
					// advance false returns center to its home. The direction was set opposite to
					// the drag, and the stop test uses the other edge than the advance case:
					// offsetMax.x for Right, offsetMin.x for Left.
					RectTransform rectTransform = (RectTransform)this.center.transform;

					if ( this.slideDirection == SlideDirection.Right ) {
						// 徐々に加速する
						if ( this.scrollVelocity.x < this.maxVelocity ) {
							this.scrollVelocity.x = this.scrollVelocity.x + this.acceleration;
						}

						// 移動量を越えたらとまる
						if ( ( rectTransform.offsetMax.x >= this.accelerationLimit ) ) {
							this.scrollVelocity = Vector3.zero;
							this.state = State.Idle;
						} else {
							if ( ( rectTransform.offsetMax.x + this.scrollVelocity.x ) > this.accelerationLimit ) {
								this.scrollVelocity.x = this.accelerationLimit - rectTransform.offsetMax.x;
							}
						}
					} else if( this.slideDirection == SlideDirection.Left ) {
						// 徐々に加速
						if ( -this.maxVelocity < this.scrollVelocity.x ) {
							this.scrollVelocity.x = this.scrollVelocity.x + -this.acceleration;
						}

						// 移動量を超えたら停止
						if ( ( rectTransform.offsetMin.x <= this.accelerationLimit ) ) {
							this.scrollVelocity = Vector3.zero;
							this.state = State.Idle;
						}
						// 移動量を超えないようにする
						else {
							if ( ( rectTransform.offsetMin.x + this.scrollVelocity.x ) < this.accelerationLimit ) {
								this.scrollVelocity.x = this.accelerationLimit - rectTransform.offsetMin.x;
							}
						}
					}
				}

				// スクロール完了後に動く
				if ( this.state == State.Idle ) {
					// 機能フラグを持っていたら
					if ( this.advance ) {
						// Runs only on the frame the limit was hit, before any move is applied
						// that frame. The stacks rotate now so the arriving view becomes center.
						RectTransform viewTransform = (RectTransform)base.transform;
						// スライドの方向
						if ( this.slideDirection == SlideDirection.Left ) {
							// スライドしてきたオブジェクトをスタックに積む
							++displayIndex;

							// ビューが切り替わった
							if ( this.onChangeView != null ) {
								this.onChangeView( this.displayIndex );
							}

							// 視界範囲に入っていない場所に配置する
							if ( this.leftStack.Count > 0 ) {
								// The old left top now lies two views away, so it is hidden before
								// center is pushed over it.
								this.leftStack.Peek().SetActive( false );
							}
							
							// 基準ビューもスタックに積む
							this.leftStack.Push( this.center );

							// 右側のビューを基準ビューにする
							this.center = this.rightStack.Pop();
							// The new center is snapped to local zero wherever the last frame left
							// it.
							this.center.transform.localPosition = Vector3.zero;
							
							bool isMiddle = true;

							// 右にスタックがあれば
							if ( this.rightStack.Count > 0 ) {
								// アクティブにする
								this.rightStack.Peek().SetActive( true );

								RectTransform rightViewTransform = (RectTransform)this.rightStack.Peek().transform;
								// A reused view was hidden where it stood, so it is reactivated
								// and set exactly one width to the right.
								rightViewTransform.localPosition = new Vector3( viewTransform.rect.width , 0.0f );
							}
							// なかったらビューを取得して生成する
							else {
								// 表示しているものの右側のビュープレハブを取得
								int index = this.displayIndex + 1;
								// A new view is built only when the right stack is empty; a view
								// visited earlier is reused from the stack instead.
								GameObject prefab = this.getViewPrefab( index );

								// 右側にビューがある場合のみ
								if ( prefab != null ) {
									// ビューを生成
									GameObject work = GameObject.Instantiate( prefab );

									// ロードしたビューを受け取る
									if ( setViewObject != null ) {
										setViewObject( index, work );
									}

									// ヒエラルキーでさがしやすくするため
									work.name = index.ToString();

									work.transform.SetParent( this.transform, false );
									RectTransform rectTransform2 = (RectTransform)work.transform;
									// += keeps the prefab's own local offset, whereas the reused
									// branch sets the position outright.
									rectTransform2.localPosition += new Vector3( viewTransform.rect.width , 0.0f );

									// スタックに積む
									this.rightStack.Push( work );

                                }
                                else
                                {
									// 右のビューが無い
									if ( this.onRightEnd != null ) {
										this.onRightEnd();
										isMiddle = false;
									}
								}
							}

							// 両隣ある場合はMiddle
							if ( isMiddle ) {
								if ( this.onMiddle != null ) {
									this.onMiddle();
								}
							}
						} else {
							// スライドしてきたオブジェクトをスタックに積む
							--displayIndex;

							// ビューが切り替わった
							if ( this.onChangeView != null ) {
								this.onChangeView( this.displayIndex );
							}

							if ( this.rightStack.Count > 0 ) {
								// Mirror of the Left case: the old right top is hidden, center
								// goes onto the right stack, and the left top becomes center.
								this.rightStack.Peek().SetActive( false );
							}

							// 基準ビューもスタックに積む
							this.rightStack.Push( this.center );

							// 左側のビューを基準ビューにする
							this.center = this.leftStack.Pop();
							this.center.transform.localPosition = Vector3.zero;

							bool isMiddle = true;

							// 左側にスタックがあるか
							if ( this.leftStack.Count > 0 ) {
								// アクティブにする
								this.leftStack.Peek().SetActive( true );

								// ビューの幅分左にずらす
								RectTransform leftViewTransform = (RectTransform)this.leftStack.Peek().transform;
								leftViewTransform.localPosition = new Vector3( -viewTransform.rect.width , 0.0f );
							} else {
								// ビューの取得
								int index = this.displayIndex - 1;
								// A new left view is built only when no view visited earlier is
								// stacked.
								GameObject prefab = this.getViewPrefab( index );
								if ( prefab != null ) {
									// ビューを生成
									GameObject work = GameObject.Instantiate( prefab );

									// ロードしたビューを受け取る
									if ( setViewObject != null ) {
										setViewObject( index, work );
									}

									// ヒエラルキーでさがしやすくするため
									work.name = index.ToString();

									work.transform.SetParent( this.transform, false );
									RectTransform rectTransform2 = (RectTransform)work.transform;
									rectTransform2.localPosition += new Vector3( -viewTransform.rect.width , 0.0f );

									// スタックに積む
									this.leftStack.Push( work );
								} else {
									// 左のビューが無い
									if ( this.onLeftEnd != null ) {
										this.onLeftEnd();
										isMiddle = false;
									}
								}
							}

							// 両隣ある場合はMiddle
							if ( isMiddle ) {
								if ( this.onMiddle != null ) {
									this.onMiddle();
								}
							}
						}

						// スキップ中ならもう一回スキップ動作を呼ぶ
						if ( this.isSkip ) {
							// isSkip is still true only if this step missed the target. With state
							// now Idle, SlideIndex accepts the call and starts the next step.
							this.SlideIndex( this.targetIndex );
						}
					}
				} else {
					// 位置更新
					this.center.transform.localPosition += this.scrollVelocity;
					// 右にスタックがある場合は右も更新
					if ( this.rightStack.Count > 0 ) {
						// Only the stack tops move with center; buried views stay where they are,
						// inactive.
						this.rightStack.Peek().transform.localPosition += this.scrollVelocity;
					}
					// 同じく左も
					if ( this.leftStack.Count > 0 ) {
						this.leftStack.Peek().transform.localPosition += this.scrollVelocity;
					}
				}
			}
		}


		/// <summary>
		/// ドラッグ開始イベント
		/// </summary>
		public void OnInitializePotentialDrag( PointerEventData eventData )
		{
			// Runs on pointer press, before OnBeginDrag.
			this.OnTouch();
		}
		private void OnTouch()
		{
			// アイドル状態でないとタッチしても反応しない
			if ( ( this.state == State.Idle ) &&( this.center != null ) ) {
				// Ignored while a slide animates or when no center was built. advance stays false
				// until OnRelease decides otherwise.
				this.slideLength = 0;
				this.scrollVelocity = Vector3.zero;
				this.state = State.Drag;
				this.advance = false;
			}
		}

		/// <summary>
		/// ドラッグ中
		/// </summary>
		public void OnBeginDrag( PointerEventData eventData )
		{
			// Baseline for the first OnDrag delta.
			this.preEventPosition = eventData.position;
		}

		/// <summary>
		/// ドラッグ中
		/// </summary>
		public void OnDrag( PointerEventData eventData )
		{
			// ドラッグ中のみ有効
			if ( this.state == State.Drag ) {
				// タッチ場所から移動量を取得
				this.scrollVelocity.x = eventData.position.x - this.preEventPosition.x;
				// scrollVelocity.x now holds this event's horizontal pointer delta and is clamped
				// to plus or minus maxVelocity below.
				this.preEventPosition = eventData.position;

				// 右移動していたら
				if ( this.scrollVelocity.x < 0 ) {
					// 移動量を一定以下にする
					if ( this.scrollVelocity.x < -this.maxVelocity ) {
						this.scrollVelocity.x = -this.maxVelocity;
					}
					// 右スタックがなかったら、移動量を制限する
					if ( this.rightStack.Count == 0 ) {
						// With no right neighbour, a leftward drag can only undo an earlier
						// rightward drag, never pass home. slideLength 10 with delta -25 gives 10
						// - 25 < 0, so the move becomes -10 and slideLength returns to 0.
						if ( this.slideLength == 0 ) {
							this.scrollVelocity = Vector3.zero;
						} else {
							if ( ( this.slideLength + this.scrollVelocity.x ) < 0 ) {
								this.scrollVelocity.x = -this.slideLength;
							}
						}
					}
				}

				// 左移動していたら
				if ( this.scrollVelocity.x > 0 ) {
					// 移動量を一定に以下にする
					if ( this.scrollVelocity.x > this.maxVelocity ) {
						this.scrollVelocity.x = this.maxVelocity;
					}

					// 左スタックがなかったら、移動量を制限する
					if ( this.leftStack.Count == 0 ) {
						// Mirror: with no left neighbour, slideLength -10 with delta +25 is cut to
						// a move of +10.
						if ( this.slideLength == 0 ) {
							this.scrollVelocity = Vector3.zero;
						} else {
							if ( ( this.slideLength + this.scrollVelocity.x ) > 0 ) {
								this.scrollVelocity.x = -this.slideLength;
							}
						}
					}
				}

				// 移動した量を足す
				this.slideLength += this.scrollVelocity.x;

				// 移動量加算
				this.center.transform.localPosition += this.scrollVelocity;
				// スタックがあれば、そちらも加算する
				if ( this.rightStack.Count > 0 ) {
					this.rightStack.Peek().transform.localPosition += this.scrollVelocity;
				}
				if ( this.leftStack.Count > 0 ) {
					this.leftStack.Peek().transform.localPosition += this.scrollVelocity;
				}
			}
		}

		/// <summary>
		/// ドラッグ終わり
		/// </summary>
		public void OnEndDrag( PointerEventData eventData )
		{
			this.OnRelease();
		}

		/// <summary>
		/// マウスがスライドビュー外に出た
		/// </summary>
		public void OnPointerExit( PointerEventData eventData )
		{
			// ドラッグ中だったら、離したと同等に扱う
			if ( this.state == State.Drag ) {
				// Leaving the view while dragging counts as a release, so the drag cannot go on
				// from outside.
				this.OnRelease();
			}
		}

		/// <summary>
		/// ドラッグ終了処理
		/// </summary>
		private void OnRelease()
		{
			// ドラッグ中でなかったら
			// リセットのみ行う
			if ( this.state == State.Drag ) {
				// Only a Drag is resolved here; in other states the call does nothing.
				RectTransform rectTransform = (RectTransform)base.transform;
				this.slideDirection = SlideDirection.Invalid;

				// 閾値内でも速度が一定以上だったらスライドする
				if ( this.scrollVelocity.magnitude > this.thresholdVelocity ) {
					// チェック切っている時間が短ければ、ドラッグ中の速度をみる
					if ( this.scrollVelocity.x < 0 ) {
						// A flick faster than thresholdVelocity is judged by its last delta and
						// advances only when it agrees with the total drag and a neighbour exists.
						// With the default 20, slideLength -40 and last delta -30 steps right,
						// while last delta +30 sets Right with advance false and returns home.
						this.slideDirection = SlideDirection.Left;
						if ( this.slideLength < 0 ) {
							this.advance = this.rightStack.Count > 0;
						}
					} else if ( this.scrollVelocity.x > 0 ) {
						this.slideDirection = SlideDirection.Right;
						if ( this.slideLength > 0 ) {
							this.advance = this.leftStack.Count > 0;
						}
					}
				} else {
					// 一定以上動かしていたら、移動距離を見て、自動的にスライドさせる
					if ( Mathf.Abs( this.slideLength ) > this.thresholdSlideLength ) {
						// 左と右の判定
						if ( this.slideLength < 0 ) {
							// A slow release past the threshold advances, e.g. slideLength -350
							// against 320 goes Left. OnDrag's clamping keeps slideLength from
							// crossing zero toward a side that had no view.
							this.slideDirection = SlideDirection.Left;
						} else if( this.slideLength > 0 ) {
							this.slideDirection = SlideDirection.Right;
						}

						// 距離が一定以上動いていたら
						// スライドフラグを有効にする
						this.advance = true;
					} else {
						// 左と右の判定
						// スライド開始一定以下でも、移動していたら
						// ホームに戻す
						if ( this.slideLength < 0 ) {
							// Short drags return home, so the direction is opposite to the drag.
							// slideLength 0 leaves Invalid.
							this.slideDirection = SlideDirection.Right;
						} else if( this.slideLength > 0 ) {
							this.slideDirection = SlideDirection.Left;
						}
					}
				}

				// スライドの方向によって、オーバーしてはいけない移動量を設定する
				switch ( this.slideDirection ) {
					case SlideDirection.Left:
						// Left stops on the container's offsetMin.x and Right on its offsetMax.x;
						// Update compares center's edges against this value.
						this.accelerationLimit = rectTransform.offsetMin.x;
						this.state = State.Slide;
						break;
					case SlideDirection.Right:
						this.accelerationLimit = rectTransform.offsetMax.x;
						this.state = State.Slide;
						break;
					default:
						// 片方しかスライドさせられないため
						this.state = State.Idle;
						break;
				}
			}
		}

		/// <summary>
		/// 動作するかをチェックする
		/// ドラッグすると加速する量を制限する限界値を決め
		/// 位置を更新する
		/// </summary>
		private void Slide( SlideDirection dir, float moveLimit )
		{
			// Used by the calls from code. Unlike OnRelease it sets advance true outright, so the
			// caller decides whether a neighbour exists. scrollVelocity is not reset, which lets
			// skip steps keep their speed.
			this.slideDirection = dir;
			this.accelerationLimit = moveLimit;
			this.state = State.Slide;
			this.advance = true;
		}

		/// <summary>
		/// 1ビュー分右にスライドする
		/// 右にスライドしているため、空から見て左側のビューが見える
		/// </summary>
		public void SlideLeft( bool isRoop = false )
		{
			// Ignored unless Idle. At the right end nothing moves; with isRoop set it jumps back
			// to index 0 through SlideIndex instead.
			if ( this.state == State.Idle ) {
				RectTransform rectTransform = (RectTransform)base.transform;

				if ( this.rightStack.Count == 0 ) {
					if ( isRoop ) {
						this.SlideIndex( 0 );
					}
					return;
				}

				this.Slide( SlideDirection.Left, rectTransform.offsetMin.x );
			}
		}

		/// <summary>
		/// 1ビュー分左にスライドする
		/// 左にスライドしているため、空から見て右側のビューが見える
		/// </summary>
		public void SlideRight( bool isRoop = false )
		{
			if ( this.state == State.Idle ) {
				if ( this.leftStack.Count == 0 ) {
					return;
				}

				RectTransform rectTransform = (RectTransform)base.transform;
				// The slide starts only when a left page exists.
				this.Slide( SlideDirection.Right, rectTransform.offsetMax.x );
			}
		}

		/// <summary>
		/// 任意でインデックスを指定しビュー切替
		/// </summary>
		public void SlideIndex( int index )
		{
			if ( this.state == State.Idle ) {
				// もし現在のインデックスと同じだったら終わる
				if ( index == displayIndex ) {
					if ( OnEndSkip != null ) {
						this.OnEndSkip();
					}
					return;
				}

				// 指定したインデックスが自分より右側にあるかどうか
				bool isRight = ( displayIndex < index );

				// 1フレームでは絶対に終わらないほど大きいスライド移動量にしている
				if ( isRight ) {
					// 左に動く
					RectTransform rectTransform = (RectTransform)base.transform;
					// Each call moves one view, and Update calls SlideIndex again after each step
					// until targetIndex is reached.
					this.Slide( SlideDirection.Left, rectTransform.offsetMin.x );
				}
				else
                {
					// 右に動く
					RectTransform rectTransform = (RectTransform)base.transform;
					this.Slide( SlideDirection.Right, rectTransform.offsetMax.x );
				}

				// 移動中のスキップフラグ
				this.targetIndex = index;
				// Set after Slide; Update reads both when each step completes.
				this.isSkip = true;
			}
		}

		/// <summary>
		/// リロードを行います ( 任意のレイアウトに変更します )
		/// レイアウト変更時に、GetViewPrefabで表示するインデックス
		/// を表示するPrefab/ViewPrefab(0)が違う場合にはそのレイアウトを
		/// 差し替えることにしているため
		/// モーダルウィンドウ等のレイアウト変更を行う場合で使用可能
		/// ※外部から呼ばれるため、ユーザー任意でUnload等を行って該当のPrefabをメモリ上から解放していない限り
		/// 速度を優先するためメモリー上から解放はしません 
		/// </summary>
		public void ReloadView( int index, GameObject obj )
		{
			// ビューを受け取る
			setViewObject( index, obj);
		}

		/// <summary>
		/// 現在の基準ビュー
		/// </summary>
		public GameObject CenterObject { get { return this.center; } }

		/// <summary>
		/// 開始終了フラグ
		/// </summary>
		private bool isStartEnd = false;
		public bool IsStartEnd { get { return isStartEnd; } }

		/// <summary>
		/// 協力関数受け取り用
		/// </summary>
		public DelegateGetViewPrefab GetViewPrefab { set { this.getViewPrefab = value; } }
		/// <summary>
		/// Setter only; assign before Start to receive every view that gets instantiated.
		/// </summary>
		public DelegateSetViewObject SetViewObject { set { this.setViewObject = value; } }
		private static DelegateGetViewPrefab akt = null;
	}
}
