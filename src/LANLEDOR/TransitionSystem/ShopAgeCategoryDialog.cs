/*
 * Age-category dialog: Awake fills the title and message from R_M, and each category button passes
 * its index to onCategoryButton, which runs the matching handler from the array given to
 * SetEventHandle and then closes the dialog.
 */
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

namespace LANLEDOR.TransitionSystem {
    public class ShopAgeCategoryDialog : MonoBehaviour {
        [SerializeField] private Text title;
        [SerializeField] private Text message;
        TransitionSystem.EventHandle[] onEventHandles;

        void Awake() {
            title.text = R_M.Title("3_0");
            message.text = R_M.Msg("3_0");
        }

        public void SetEventHandle(TransitionSystem.EventHandle[] list) {
            onEventHandles = list;
        }

        /// <summary>
        /// n must be a valid index into the handler array; if no array was set, the click only
        /// closes the dialog.
        /// </summary>
        public void onCategoryButton(int n) {
            if (this.onEventHandles != null) {
                this.onEventHandles[n]();
            }
            StartCoroutine(CloseDialog());
        }
        
        /// <summary>
        /// Waiting one frame before closing lets the current click handling finish before
        /// TransitionSystem.closeDialog removes this object.
        /// </summary>
        private System.Collections.IEnumerator CloseDialog() {
            yield return null;
            TransitionSystem.closeDialog(gameObject);
        }
    }
}
