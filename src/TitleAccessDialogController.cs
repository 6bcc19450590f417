/*
 * Each button handler passes one fixed access type to CallBack; the owner must assign CallBack
 * first, since invoking a null delegate throws NullReferenceException.
 */
using UnityEngine;

using System;
using Revolve.ApiModels;
using AccessTypes = Revolve.ApiModels.UriMapper.AccessTypes;

public class TitleAccessDialogController : MonoBehaviour
{

    public Action<AccessTypes> CallBack;

    public void OnRelease()
    {
        CallBack(AccessTypes.Release);
    }

    public void OnReview()
    {
        CallBack(AccessTypes.Review);
    }

    public void OnStable()
    {
        CallBack(AccessTypes.Stable);
    }

    public void OnDevelop()
    {
        CallBack(AccessTypes.Develop);
    }

    public void OnStaging()
    {
        CallBack(AccessTypes.Staging);
    }

}
