/*
 * Tracks one cue sheet name. SetUp records it and loads the sheet from the persistent data path
 * when it is not registered. PlayVoice plays only while that sheet exists, and Close unloads it
 * and clears the name.
 */
using Assets;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PlayVoiceHelper : MonoBehaviour
{
    private string LoadCueName;
    private List<CRISoundPlayer.VoiceTypeEnum> TypeList;

    public void Close()
    {
        if (!string.IsNullOrEmpty(LoadCueName)) {
            SingletonMonoBehaviour<CRISoundPlayer>.Instance.UnloadCueSeet(LoadCueName);
            LoadCueName = null;
        }
    }

    public void SetUp(string voiceName)
    {

        LoadCueName = voiceName;
        // The name is recorded even when the sheet is already registered, so Close unloads it in
        // that case too.
        if(CriAtom.GetCueSheet(voiceName) == null) {
            var fName = Path.Combine(Application.persistentDataPath, LoadCueName);
            SingletonMonoBehaviour<CRISoundPlayer>.Instance.LoadCueSeet(voiceName, fName);
        }

    }

    public void PlayVoice(CRISoundPlayer.VoiceTypeEnum voiceType)
    {
        if (LoadCueName != null
            && CriAtom.GetCueSheet(LoadCueName) != null) {

            SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoice(voiceType, LoadCueName);
        }
    }

    public void PlayRandomVoice()
    {
        // Always passes the CommuNormal voice type to PlayVoice.
        PlayVoice(CRISoundPlayer.VoiceTypeEnum.CommuNormal);
    }
}
