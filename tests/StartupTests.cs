using Xunit;

public class StartupTests
{
	[Fact]
	public void StartUpOpensTheGameViewAndTheMainMenu()
	{
		using (Game game = new Game())
		{
			string screen = game.Run("wait 3", "screen");
			Assert.Contains("view GameView", screen);
			Assert.Contains("overlay MainMenu", screen);
			Assert.DoesNotContain("overlay LoadingView", screen);
			Assert.DoesNotContain("ERROR", game.Output);
		}
	}
}
