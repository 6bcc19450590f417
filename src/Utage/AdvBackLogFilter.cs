/*
 * Decides, each time the backlog manager adds a page, whether that page is kept: the handler
 * registered in Awake marks it ignored unless the current message window's name is in the filter
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utage
{
    /// <summary>
    /// バックログに登録される文章のフィルター
    /// </summary>
    [AddComponentMenu("Utage/ADV/Extra/BackLogFilter")]
    public class AdvBackLogFilter : MonoBehaviour
    {
        public bool Disable
        {
            get { return disable; }
            set { disable = value; }
        }
        [SerializeField]
        bool disable;

        /// 対象のアドベンチャーエンジン
        public AdvEngine Engine
        {
            get
            {
                // When no engine is assigned, the first AdvEngine found in the scene is used and
                // cached in the field.
                return engine ?? (engine = GameObject.FindObjectOfType<AdvEngine>());
            }
        }
        [SerializeField]
        protected AdvEngine engine;

        /// <summary>
        /// フィルタ対象とするメッセージ
        /// 基本的にはメッセージが送られるメッセージウィンドウの名前を指定
        /// </summary>
        public List<string> filterMessageWindowNames = new List<string>() { "MessageWindow" };

        void Awake()
        {
            Engine.BacklogManager.OnAddPage.AddListener(OnAddPage);
        }

        void OnAddPage(AdvBacklogManager backlogManager)
        {
            if (Disable) return;
            // With the default list, text shown in a window with any other name gets IgnoreLog
            // true; while Disable is set, IgnoreLog keeps its earlier value.
            backlogManager.IgnoreLog = !filterMessageWindowNames.Contains(Engine.MessageWindowManager.CurrentWindow.Name);
        }
    }
}
