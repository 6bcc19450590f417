/*
 * Plays the configured sound effect through the shared CRISoundPlayer each time the Button on this
 * GameObject is clicked; without a Button, Awake attaches nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets
{
    public class CRIButtonSeHelper : MonoBehaviour
    {
        [SerializeField]
        private CRISoundPlayer.SeTypeEnum PlaySE;

        public void Awake()
        {
            var button = GetComponent<Button>();

            if (button != null)
            {
                button.onClick.AddListener(() =>
                {
                    CRISoundPlayer.Instance.PlaySe(PlaySE);
                });
            }
        }

    }

}
