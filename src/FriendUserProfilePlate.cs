/*
 * Wraps a friend's profile plate that is loaded from a prefab on first use and passes taps on its
 * area to a callback the caller registers.
 */
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.Models;
using UnityEngine;

public class FriendUserProfilePlate : MonoBehaviour
{
    public delegate void OnTapFunc();

    [SerializeField]
    protected PrefabLoader userProfileLoader;

    private UserProfilePlate profilePlate;

    /// <summary>
    /// Loads the prefab only on first access and reuses the cached UserProfilePlate afterwards.
    /// </summary>
    private UserProfilePlate ProfilePlate {
        get {
            if (profilePlate != null)
            {
                return profilePlate;
            }
            userProfileLoader.PrefabLoad();

            profilePlate = userProfileLoader.GetScript<UserProfilePlate>();
            return profilePlate;
        }
    }

    private OnTapFunc tapEventFunc;

    private ProfileModel friendProfile;

    public void SetTapFunction(OnTapFunc func)
    {
        this.tapEventFunc = func;
    }

    /// <summary>
    /// Does nothing if no callback has been set.
    /// </summary>
    public void OnTapArea()
    {
        if (tapEventFunc != null)
        {
            tapEventFunc();
        }
    }

    public void SetUserProfilePlate(ProfileModel friendProfile)
    {
        this.friendProfile = friendProfile;
        // Always shows the plate without the deck name.
        ProfilePlate.SetUserProfile(friendProfile, false);
    }
}
