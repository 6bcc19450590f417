/*
 * Keeps one shared cache of loaded models, reached through the Singleton base and keyed by an enum
 * of model kinds; each entry holds an object and a dirty flag. GetContent returns a cached value
 * or null. GetOrContent loads through a callback when the entry is missing or dirty. SetContent
 * stores or replaces an entry and clears its dirty flag, SetDirty marks an existing entry stale so
 * the next GetOrContent reloads it, and ClearAll drops every entry.
 */
using System.Collections.Generic;

using UnityEngine;

using Revolve.Utility.MonoBehaviour;

namespace Revolve.Models
{
    public class ModelsContainer : Singleton<ModelsContainer>
    {

        /// <summary>
        /// Loader passed to GetOrContent; its return value is stored as the entry's content, and a
        /// null return stores nothing.
        /// </summary>
        public delegate object GetFunc();

        public enum eContainerModelsType
        {
            eSession = 1,       // : Session,
            eUser = 2,          // : UserModel,
            eDeckList = 3,      // : List<DeckModel>,
            eUserCardList = 4,  // : List<AvatarModel>,
        }

        private Dictionary<eContainerModelsType, ModelsContainerObject> modelMap = new Dictionary<eContainerModelsType, ModelsContainerObject>();

        public ModelsContainer() : base()
        {
        }

        /// <summary>
        /// 指定された型の登録情報を取得
        /// 存在しない場合はNullを返す
        /// </summary>
        /// <param name="modelType"></param>
        /// <returns></returns>
        public T GetContent<T>(eContainerModelsType modelType) where T : class
        {
            // A dirty entry reads as absent here even though its old content is still held. A type
            // mismatch also gives null, because the container casts with as.
            if (this.modelMap.ContainsKey(modelType))
            {
                var container = this.modelMap[modelType];
                if (container.IsDirty)
                {
                    return null;
                }
                else
                {
                    return container.GetContent<T>();
                }
            }
            return null;
        }

        /// <summary>
        /// 指定された型の登録情報を取得
        /// 存在しない場合は第二引数として指定された関数を呼び出し登録する
        /// </summary>
        /// <param name="modelType"></param>
        /// <param name="func">情報を取得する為の定義</param>
        /// <returns></returns>
        public T GetOrContent<T>(eContainerModelsType modelType, GetFunc func) where T : class
        {
            ModelsContainerObject container;

            // Reloads through func when the entry is missing or dirty. If func returns null,
            // SetContent ignores it. A missing entry then returns null. A dirty entry keeps and
            // returns its old stale content.
            if (this.modelMap.ContainsKey(modelType))
            {
                container = this.modelMap[modelType];
                if (!container.IsDirty)
                {
                    return container.GetContent<T>();
                }
            }
            // func must be non-null whenever the entry is missing or dirty, since it is invoked
            // without a check.
            var model = func.Invoke();
            SetContent(modelType, model);

            if (!this.modelMap.TryGetValue(modelType, out container))
            {
                return null;
            }
            return container.GetContent<T>();
        }

        /// <summary>
        /// オブジェクトを登録する
        /// 既に存在した場合は上書きされる
        /// </summary>
        /// <param name="modelType"></param>
        /// <param name="model"></param>
        public void SetContent(eContainerModelsType modelType, object model)
        {
            // Null is ignored, so storing null cannot clear an entry; an entry can only be removed
            // by ClearAll or hidden by SetDirty.
            if (model == null)
            {
                return;
            }
            ModelsContainerObject container;

            // An existing container is reused and its dirty flag cleared; a new container starts
            // clean because its flag defaults to false.
            if(this.modelMap.ContainsKey(modelType))
            {
                container = this.modelMap[modelType];
                container.SetContent(model);
                container.SetDirty(false);
            }
            else
            {
                container = new ModelsContainerObject();
                container.SetContent(model);
            }
            this.modelMap[modelType] = container;
        }

        /// <summary>
        /// 指定した型の登録情報をDirty状態にする
        /// </summary>
        /// <param name="modelType"></param>
        /// <param name="isDirty"></param>
        public void SetDirty(eContainerModelsType modelType, bool isDirty = true)
        {
            // Marking a kind that was never stored does nothing, so a later SetContent still
            // creates a clean entry.
            if (!this.modelMap.ContainsKey(modelType)) return;

            ModelsContainerObject container = this.modelMap[modelType];
            container.SetDirty(isDirty);
        }

        /// <summary>
        /// 全ての登録情報を削除する
        /// </summary>
        public void ClearAll()
        {
            this.modelMap.Clear();
        }
    }
}
