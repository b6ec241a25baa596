/*
 * Holds the one shared Profile. Init assigns it before Load, because achievement checks during
 * Load read currentProfile.
 */
using UnityEngine;

public class ProfilesManager
{
	private static Profile mCurrentProfile;

	public ProfilesManager()
	{
	}

	public static Profile currentProfile
	{
		get
		{
			return mCurrentProfile;
		}
	}

	public static void Init()
	{
		Profile prof = new Profile();
		mCurrentProfile = prof;
		prof.Load();
	}
}
