/*
 * Information dialog for age-limited shop purchases: SetText shows a title with the running
 * purchase total and the spending limit as yen amounts, and a button press runs the handler at
 * that button's index from SetEventHandle, then closes the dialog one frame later.
 */
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

namespace LANLEDOR.TransitionSystem {
    public class ShopAgeInfoDialog : MonoBehaviour {
        [SerializeField] private Text TitleText;
        [SerializeField] private Text TotalText;
        [SerializeField] private Text LimitText;
        TransitionSystem.EventHandle[] onEventHandles;

        void Awake() {
        }
        
        public void SetText(string title, int total, int limit) {
            TitleText.text = title;
            // "#,0" adds thousands separators and drops decimals, so 5000 is shown as "5,000円".
            TotalText.text = string.Format("{0:#,0}円", total);
            LimitText.text = string.Format("{0:#,0}円", limit);
        }

        public void SetEventHandle(TransitionSystem.EventHandle[] list) {
            onEventHandles = list;
        }

        /// <summary>
        /// The handler runs before the deferred close starts; a null handler array still closes the
        /// dialog.
        /// </summary>
        public void onButton(int n) {
            if (this.onEventHandles != null) {
                this.onEventHandles[n]();
            }
            StartCoroutine(CloseDialog());
        }
        
        private System.Collections.IEnumerator CloseDialog() {
            yield return null;
            TransitionSystem.closeDialog(gameObject);
        }
    }
}
