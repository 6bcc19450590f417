/*
 * Builds a palette of emote buttons, one cloned from baseGameObject for each icon in
 * UIController.EmotionIcons. The buttons are laid out on a half circle whose radius is Move, and
 * the layout is recomputed every frame so Move can change while the palette is shown. Open resets
 * the palette and shows it. A button press stores its index in SendId and fires the Animator's
 * "Close" trigger. CloseAction collapses and hides the palette, then calls Send, which delivers
 * any pending id and clears it.
 */
using System.Collections.Generic;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

using Assets.Revolve.Scripts.Battle.View;

// Require.
[RequireComponent(typeof(Animator))]

public class EmotionPaletController : MonoBehaviour
{
    /// <summary>
    /// Looks up the Animator on first use and caches it in _animator.
    /// </summary>
    public Animator animator { get { return _animator ? _animator : _animator = GetComponent<Animator>(); } }

    readonly List<GameObject> _buttonsObjects = new List<GameObject>();
    Animator _animator;

    [SerializeField] Transform ButtonRoot;
    [SerializeField] GameObject baseGameObject;

    public float Move;

    int SendId = -1;

    // Use this for initialization
    void Start()
    {
        baseGameObject.SetActive(false);

        var emotionIcons = UIController.Instance.EmotionIcons;
        if (emotionIcons.Length <= 0)
        {
            return;
        }

        for (var i = 0; i < emotionIcons.Length; i++)
        {

            var emotionButton = Instantiate(baseGameObject);
            emotionButton.transform.SetParent(ButtonRoot, false);
            emotionButton.transform.GetChild(0).GetComponent<Image>().sprite = emotionIcons[i]; //対象：emotionIcons[i]
            var button = emotionButton.GetComponent<Button>();
            // Copying i gives each click handler its own index; the for-loop variable is shared
            // across iterations.
            var id = i;
            button.OnClickAsObservable().Subscribe(_ =>
            {
                SendEmotion(id);
            }).AddTo(this);
            emotionButton.SetActive(true);
            _buttonsObjects.Add(emotionButton);
        }

        // Leaves the palette collapsed and inactive after setup. SendId is still -1 at this point,
        // so Send does nothing.
        CloseAction();
    }

    private void UpdatePos()
    {
        // Spreads the icons over 180 degrees. For example, 5 icons are spaced 45 degrees apart, at
        // -90, -45, 0, 45 and 90.
        var interval = 180.0f / (UIController.Instance.EmotionIcons.Length - 1.0f);

        for (var i = 0; i < _buttonsObjects.Count; i++)
        {
            // 0.0174532925 converts degrees to radians. Because x uses the sine and y the cosine,
            // 0 degrees points straight up.
            var rad = 0.0174532925f * (interval * i - 90.0f);
            var x = Mathf.Sin(rad);
            var y = Mathf.Cos(rad);
            _buttonsObjects[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y) * Move;
        }
    }

    void Update()
    {
        UpdatePos();
    }

    public void CloseAction()
    {
        Move = 0.0f;
        UpdatePos();
        gameObject.SetActive(false);

        Send();
    }

    public void Open()
    {
        SendId = -1;
        Move = 0.0f;
        UpdatePos();
        gameObject.SetActive(true);
    }

    public void Close()
    {
        animator.SetTrigger("Close");
    }

    public void SendEmotion(int id)
    {
        SendId = id;
        Close();
    }

    public void Send()
    {
        // -1 means no choice is pending, so closing without picking a button sends nothing.
        if (SendId == -1)
        {
            return;
        }

		// Every battle mode other than Single and Tutorial sends the emote through NetworkEngine's
		// RPC. Those two modes pass it straight to UIController.
		if((SingletonMonoBehaviour<GameEngine>.Instance.BattleData.BattleMode != Revolve.DataContainer.BattleDataContainer.BattleModeEnum.Single)
		&& 
			(SingletonMonoBehaviour<GameEngine>.Instance.BattleData.BattleMode != Revolve.DataContainer.BattleDataContainer.BattleModeEnum.Tutorial)
		) 
			PhotonSingleton<NetworkEngine>.Instance.SendEmotionRPC(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString(), SendId);
		else 
			Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendEmotion(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine"), SendId);

        SendId = -1;
    }
}
