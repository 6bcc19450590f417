/*
 * Keeps an on-screen stack of recent message items. OnEndPage remembers the newest backlog entry
 * of a page that has text. OnChangeText turns that entry into a new item, drops the oldest item
 * once maxLog is reached, and moves, rescales and fades every item. ClearLog destroys all items
 * and forgets the entry.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Utage;

public class MessageLog : MonoBehaviour
{
    [SerializeField]
    protected AdvEngine engine;
    /// <summary>
    /// Uses the first AdvEngine found in the scene when none is assigned, and caches it in the
    /// field.
    /// </summary>
    public AdvEngine Engine
    {
        get
        {
            return engine ?? (engine = GameObject.FindObjectOfType<AdvEngine>());
        }
    }

    [SerializeField]
    protected GameObject itemPrefab;

    [SerializeField]
    protected Transform targetRoot;

    [SerializeField]
    protected int maxLog = 10;

    private List<GameObject> logs = new List<GameObject>();

    private AdvBacklog lastPageLog;

    [SerializeField]
    private float displaceHeight = 100;

    private const float decreaseAlpha = 0.3f;

    void Awake()
    {
        Engine.Page.OnEndPage.AddListener(OnEndPage);
        Engine.Page.OnChangeText.AddListener(OnChangeText);
    }

    void OnEndPage(AdvPage page)
    {
        if (page.CurrentData.IsEmptyText)
        {
            return;
        }

        lastPageLog = page.Engine.BacklogManager.LastLog;
    }

    void OnChangeText(AdvPage page)
    {
        if (null == lastPageLog)
        {
            return;
        }

        Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe(Assets.CRISoundPlayer.SeTypeEnum.SE_30);
        if (null == itemPrefab || null == targetRoot)
        {
            Debug.LogError("itemPrefab or targetRoot is null");
            return;
        }

        // The oldest item always sits at index 0.
        if (logs.Count > 0 && logs.Count >= maxLog)
        {
            GameObject.Destroy(logs[0]);
            logs.RemoveAt(0);
        }

        GameObject logItem = UtageToolKit.AddChildPrefab(targetRoot, itemPrefab);
        // Any component on the item with an OnInitData method, such as MessageLogItem, receives
        // the entry.
        logItem.SendMessage("OnInitData", lastPageLog);
        logItem.transform.SetSiblingIndex(1);
        (logItem.transform as RectTransform).anchoredPosition = Vector3.zero;

        logs.Add(logItem);

        int index = 2;

        // Scale starts at 1 minus 0.05 per item and rises by 0.05 per item; three items get 0.85,
        // 0.90 and 0.95, oldest first.
        float graphScale = 1;
        graphScale -= logs.Count * 0.05f;
        int i = 0;
        foreach (var log in logs)
        {
            RectTransFormCramp trans = log.GetComponent<RectTransFormCramp>();
            RectTransform logT = log.transform as RectTransform;
            // With displaceHeight 100 and three items, the oldest rises 60, the next 80 and the
            // newest 100.
            var nextPos = new Vector2(logT.anchoredPosition.x, logT.anchoredPosition.y + displaceHeight - (((logs.Count - 1) - i) * 20));
            trans.MoveAndScaleCramp(logT.anchoredPosition, nextPos, new Vector2(graphScale, graphScale));
            graphScale += 0.05f;
            Image image = log.GetComponent<Image>();
            // Each text change lowers every item's alpha by another 0.3.
            image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a - decreaseAlpha);
            // Indices from 2 upward put newer items later in draw order.
            logT.SetSiblingIndex(index);
            index++;
            i++;
        }
    }

    public void ClearLog()
    {
        foreach (var log in logs)
        {
            GameObject.Destroy(log);
        }
        logs.Clear();
        lastPageLog = null;
    }
}
