/*
 * Holds one cached object and a dirty flag for ModelsContainer. The flag is only stored here;
 * ModelsContainer decides what a dirty entry means.
 */
using UnityEngine;

using Revolve.Utility.MonoBehaviour;

namespace Revolve.Models
{
    public class ModelsContainerObject
    {

        private object _content = null;

        private bool dirtyFlag = false;

        public ModelsContainerObject()
        {
        }
        /// <summary>
        /// Dirtyフラグを参照
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return this.dirtyFlag;
            }
        }

        /// <summary>
        /// Dirtyステータスを設定
        /// </summary>
        /// <param name="isDirty"></param>
        public void SetDirty(bool isDirty = true)
        {
            this.dirtyFlag = isDirty;
        }

        /// <summary>
        /// Returns null when nothing is stored or when the content is not a T, because of the as
        /// cast; asking for the wrong type does not throw.
        /// </summary>
        public T GetContent<T>() where T : class
        {
            if(this._content != null)
            {
                return this._content as T;
            }
            return null;
        }
        public void SetContent(object content)
        {
            this._content = content;
        }
    }
}
