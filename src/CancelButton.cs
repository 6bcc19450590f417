/*
 * Keeps the button clickable only while the linked test component reports Installing. The flag is
 * polled every frame, and the button is updated only when the value actually changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Assets.Revolve.Scripts.Utility.File;
using System;
using Revolve.Utility.Debug;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class CancelButton : MonoBehaviour
{
    public test testCs;

    Button _startButton;
    public Button StartButton { get { return _startButton ? _startButton : _startButton = GetComponent<Button>(); } }

    void Start()
    {
        this.ObserveEveryValueChanged(_ => testCs.Installing).DistinctUntilChanged().Subscribe(x =>
        {
            StartButton.interactable = x;
        });
    }
}
