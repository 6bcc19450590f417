/*
 * Turns request errors into behavior the user sees. DefaultAPiError shows a single-button dialog
 * with the server's message and binds its button to a screen change chosen by TransitionCode.
 * DefaultTimeOut either runs a callback the caller supplied or throws a timeout ApiException built
 * from the url.
 */
using System;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;

namespace Revolve.ApiModels
{
    public static class WindowErrorHandle
    {

        public static IObservable<T> DefaultAPiError<T>(ApiException ex)
        {

            TransitionSystem.openDialog("Dialog/SingleButtonDialog",  ex.ModelData.Message, true);
            Debug.LogException(ex);
            TransitionSystem.bindDialogPositiveButton(()=>
                {
                    // Code 0 fades to the Init scene, first clearing pending scene and window
                    // state when OutGameDataContainer exists. Code 1 force-replaces the main
                    // transition with MypageTopWindow. Any other code gives the button no action
                    // here.
                    switch (ex.ModelData.TransitionCode)
                    {
                        case 0:
                            if (DataContainer.OutGameDataContainer.Instance == null)
                                Utility.FadeSceneTransition.Instance.FadeChangeScene(Utility.SceneNameEnum.Init, 0.3f);
                            else
                            {
                                DataContainer.OutGameDataContainer.Instance.ClearNextSceneAndWindow();
                                DataContainer.OutGameDataContainer.Instance.UnKeepDestory();
                                Utility.FadeSceneTransition.Instance.FadeChangeScene(Utility.SceneNameEnum.Init, 0.3f);
                            }
                            break;
                        case 1:
                            TransitionSystem.getInstance("MainTransition").asyncForceReplace("MypageTopWindow");
                            break;
                    }
                },
                true);
            // Subscribers still receive the error after the dialog opens.
            return Observable.Throw<T>(ex);
        }

        public static IObservable<T> DefaultTimeOut<T>(TimeoutException ex, Action timeOutCallBack, string url = "")
        {
            // With a callback, the original TimeoutException is passed on. Without one, the
            // url-based ApiException replaces it.
            if (timeOutCallBack != null)
            {
                timeOutCallBack();
            }
            else
            {
                throw ApiException.NewTimeOutException(url);
            }
            return Observable.Throw<T>(ex);
        }
    }
}
