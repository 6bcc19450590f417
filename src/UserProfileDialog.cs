/*
 * A dialog whose profile plate is built from a prefab on first use and cached. Profile data passed
 * to the dialog is forwarded to that plate.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserProfileDialog : LANLEDOR.TransitionSystem.Dialog
{
	[SerializeField] protected Assets.Revolve.Scripts.Utility.Prefab.PrefabLoader userProfileLoader;

	private UserProfilePlate userProfilePlate;

	private UserProfilePlate UserProfilePlate
	{
		get
		{
			// After the first successful load the cached plate is returned. If GetScript yields
			// null, the next access calls PrefabLoad again.
			if(this.userProfilePlate != null)
			{
				return this.userProfilePlate;
			}
			userProfileLoader.PrefabLoad();
			this.userProfilePlate = userProfileLoader.GetScript<UserProfilePlate>();
			return this.userProfilePlate;
		}
	}

	public void SetUserProfile(Revolve.Models.ProfileModel profile)
	{
		// Touching the property here is what creates the plate, on the first call.
		this.UserProfilePlate.SetUserProfile(profile, false);
	}
}
