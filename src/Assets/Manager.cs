/*
 * Draws Load and Remove buttons; each click acts on at most one entry of the State array.
 */
namespace Assets
{
    using UnityEngine;
    using System.Linq;

    public class Manager : MonoBehaviour
    {
        public State[] stateObject;

        void OnGUI()
        {
            if (GUILayout.Button("Load"))
            {
                // This is the first entry without a loaded bundle. It is null when every entry is
                // loaded or the array is empty, and then the click does nothing.
                var stete = stateObject.FirstOrDefault(x => x.IsLoad == false);
                if (stete != null)
                {
                    stete.Load();
                }
            }
            if (GUILayout.Button("Remove"))
            {
                var stete = stateObject.FirstOrDefault(x => x.IsLoad == true);
                if (stete != null)
                {
                    stete.Remove();
                }
            }
        }
    }
}
