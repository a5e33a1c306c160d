using UnityEngine;
using Xunit;

public class MenuTests : TestHost
{
	[Fact]
	public void BootShowsTheStartPageWithPlayOnlyWithoutSavedProgress()
	{
		Start();

		string screen = host.Screen();
		Assert.Equal(AC2_Interface.StartPage, Ui.State);
		Assert.Contains("btPlaySP/tfLabel: PLAY", screen);
		Assert.DoesNotContain("CONTINUE", screen);
		Assert.Contains("btSoundOn", screen);
		Assert.Equal(0, EngineHost.ErrorCount);
	}
}
