/*
 * Wraps Unity IAP as a persistent singleton. Initialize registers one consumable per shop entry
 * and starts store initialization. Every store callback and purchase step reports an IAPStateType
 * through ChangePurchaseStateCallback, which ChangePurchaseStateObservable exposes to subscribers.
 * Completed store transactions are queued and left pending. The game takes them with
 * GetPurchaseEvent and confirms each one with OnCompletePurchase, so a purchase is settled only
 * after the game handles it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using System;

namespace Revolve.Utility.IAP
{
    public class IAPManager : SingletonMonoBehaviour<IAPManager>, IStoreListener
	{
		private IStoreController controller;
		private IExtensionProvider extensions;

        /// <summary>
        /// Holds purchases waiting for the game to handle them. ProcessPurchase fills it and
        /// GetPurchaseEvent drains it in arrival order.
        /// </summary>
        private Queue<PurchaseEventArgs> _purchaseQueue;
        public enum IAPStateType
        {
            NonInitialize,
            Initialized,
            InitializeFailed,
            PurchaseStarted,
            PurchaseFailed,
            PurchasePending,
            PurchaseComplete
        }
        private Queue<PurchaseEventArgs> purchaseQueue
        {
            get { return _purchaseQueue ?? (_purchaseQueue = new Queue<PurchaseEventArgs>()); }
        }

        private ChangePurchaseState ChangePurchaseStateCallback;
        private delegate void ChangePurchaseState(IAPStateType state);

        /// <summary>
        /// Returns the oldest queued purchase, or null when none is waiting.
        /// </summary>
        public PurchaseEventArgs GetPurchaseEvent()
        {
            if (purchaseQueue.Count == 0)
            {
                return null;
            }

            return purchaseQueue.Dequeue();
        }


        private IObservable<IAPStateType> eventChangeState;

        public IObservable<IAPStateType> ChangePurchaseStateObservable
        {
            // Each read builds a new Publish().RefCount(), which attaches to
            // ChangePurchaseStateCallback on its first subscriber and detaches when its last one
            // leaves.
            get { return eventChangeState.Publish().RefCount(); }
        }

        protected override void OnAwake()
        {
            // The null check ensures the event wrapper is set up only once per instance.
            if (eventChangeState == null)
            {
                KeepDestory();

                eventChangeState =
                    Observable.FromEvent<ChangePurchaseState, IAPStateType>(
                        h => new ChangePurchaseState(h.Invoke),
                        h => ChangePurchaseStateCallback += h,
                        h => ChangePurchaseStateCallback -= h);
            }
        }


			//購入処理が初期化されてたらtrueを返す
		public bool IsInitialized {
			// Both are set only in OnInitialized.
			get { return controller != null && extensions != null; }
		}
			
			//初期化処理 ここでもう一度自分のアプリ内で販売するアイテムを設定して初期化の準備を行う。
			//これを呼ぶと同時にApp storeから商品の情報を取得しにいくので、ネットワーク環境がない端末の場合は初期化に失敗する。
		public void Initialize ()
		{	
            var module = StandardPurchasingModule.Instance();
            var builder = ConfigurationBuilder.Instance(module);
            builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

            var pack = ShopModel.GetAll();
            pack.ForEach(x =>
            {
                // The product id is gem_ plus StonePayment padded to three digits, so 5 becomes
                // gem_005. It maps to purchaseId on both Google Play and the App Store.
                builder.AddProduct(string.Format("gem_{0:000}", x.ModelData.StonePayment), ProductType.Consumable, new IDs {
                    {x.ModelData.purchaseId, GooglePlay.Name, AppleAppStore.Name }
                });

            });

            UnityPurchasing.Initialize(this, builder);
        }

			//初期化完了時呼ばれる
		public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
		{
			this.controller = controller;
			this.extensions = extensions;
            // The callbacks invoke ChangePurchaseStateCallback directly, so something must
            // subscribe to ChangePurchaseStateObservable before the store reports back.
            ChangePurchaseStateCallback(IAPStateType.Initialized);
        }

			//初期化失敗時に呼ばれる
		public void OnInitializeFailed (InitializationFailureReason error)
		{
            ChangePurchaseStateCallback(IAPStateType.InitializeFailed);
        }

			//購入処理が行われた際に呼ばれるメソッド
		public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
		{

            // Returning Pending leaves the transaction unconfirmed in the store until
            // OnCompletePurchase calls ConfirmPendingPurchase.
            purchaseQueue.Enqueue(e);
            ChangePurchaseStateCallback(IAPStateType.PurchasePending);
			return PurchaseProcessingResult.Pending;
		}


			//購入が失敗した際に呼ばれるメソッド（引数から失敗の詳細を知ることが出来る）
		public void OnPurchaseFailed (Product i, PurchaseFailureReason p)
		{
            ChangePurchaseStateCallback(IAPStateType.PurchaseFailed);
        }

		public void OnPurchaseClicked(string productId)
		{
            if (!IsInitialized)
            {
                UnityEngine.Debug.Log("IAPManager Initialize Fail...");
                return;
            }

			Product p = controller.products.WithID (productId);

			// A missing product, or one not available for purchase, reports PurchaseFailed without
			// contacting the store.
			if (p != null && p.availableToPurchase) {
                ChangePurchaseStateCallback(IAPStateType.PurchaseStarted);
                // The player's Uid is passed as the developer payload of the purchase.
                controller.InitiatePurchase(productId, OutGameDataContainer.Instance.UserModel.ModelData.Uid.ToString());
            }
            else {
                ChangePurchaseStateCallback(IAPStateType.PurchaseFailed);
                UnityEngine.Debug.Log("IAPManager productId Fail...");
            }
		}

		/// <summary>
		/// Call this only after initialization, because controller is used here without an
		/// IsInitialized check.
		/// </summary>
		public void OnCompletePurchase(string productId) {
            Product p = controller.products.WithID(productId);
            controller.ConfirmPendingPurchase(p);
            ChangePurchaseStateCallback(IAPStateType.PurchaseComplete);
		}
        
		public List<Product> GetProducts() {
            // Before initialization, this returns an empty list rather than null.
            if (!IsInitialized) return new List<Product>();

            return controller.products.all.ToList();
		}
	}
}
