using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace LANLEDOR.List
{
    public class ListItem : MonoBehaviour
    {
        private int key;

        public int Key
        {
            get { return key; }
            set { key = value; }
        }

        public Type FindChildComponent<Type>(string targetName) where Type : Component
        {
            // FindChild searches direct children, or a path using "/".
            Transform child = transform.FindChild(targetName);
            if (child != null)
                return child.GetComponent<Type>();
            else
                return null;
        }

        public void SetClickListener(UnityAction action,string controlName=null)
        {
            Button button = null;
            // With no control name, the Button on this object is used.
            if (string.IsNullOrEmpty(controlName))
            {
                button = GetComponent<Button>();
            }
            else
            {
                Transform child = transform.FindChild(controlName);
                if (child != null)
                {
                    button = child.GetComponent<Button>();
                }
            }

            // If no button is found, nothing happens and nothing is logged.
            if (button != null)
            {
                Button.ButtonClickedEvent e = new Button.ButtonClickedEvent();
                e.AddListener(action);
                // Replaces the whole onClick event, so earlier listeners, including Inspector
                // ones, are dropped. A second call replaces the action rather than adding one.
                button.onClick = e;
            }
        }
    }
}
