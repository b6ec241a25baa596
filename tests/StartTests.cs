/*
 * Checks the start: the loading percent steps from 0% through 20% to 100% with each progress
 * report, then the menu opens, and a second WindowsManager leaves the first one in charge.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LoadingScreenCountsUpThenMenuOpens()
	{
		using (GameHarness game = new GameHarness())
		{
			List<string> shown = new List<string>();
			Assert.Equal("0%", game.Text("percent"));
			ResourcesManager.OnLoadProgress += progress => shown.Add(game.Text("percent"));
			game.Run("wait 2");
			Assert.Equal(new[] { "20%", "40%", "60%", "80%", "100%" }, shown);
			string screen = game.Run("screen");
			Assert.Contains("Scene: Menu", screen);
			Assert.Contains("playLabel: Play", screen);
			// A second manager, as a reloaded scene would hold, leaves the first in charge.
			Object.Instantiate(game.Find("WindowsManager"));
			Assert.Contains("Scene: About", game.Run("click Menu OnAboutButtonClick", "wait 1", "screen"));
		}
	}
}
