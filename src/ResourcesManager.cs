using UnityEngine;

public delegate void ResourcesManagerEventHandler(float progress);

/// <summary>
/// Runs the game's loading steps in order and reports the share done, 0 to 1, after each one.
/// </summary>
public class ResourcesManager
{
	public static event ResourcesManagerEventHandler OnLoadProgress;

	/// <summary>
	/// Strings must come first, since it fills the languages that Localizing and every
	/// LocalizedString in Info read.
	/// </summary>
	public static void Load()
	{
		System.Action[] steps = {
			Strings.Init,
			Localizing.Init,
			Info.Init,
			ProfilesManager.Init,
			SoundManager.Init
		};

		for (int i = 0; i < steps.Length; i++)
		{
			steps[i]();

			if (OnLoadProgress != null)
			{
				OnLoadProgress((float)(i + 1) / steps.Length);
			}
		}
	}
}
