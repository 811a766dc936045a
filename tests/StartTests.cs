using Xunit;

public class StartTests
{
	[Fact]
	public void StartReachesTitleWithDataLoaded()
	{
		string screen = GameDriver.Play("wait 5", "screen");
		Assert.Contains("form: TitleForm", screen);
		main.AppData apdat = main.AppData.GetInstance();
		Assert.NotEmpty(apdat.chipModels_);
		Assert.NotEmpty(apdat.itemData_);
		Assert.NotEmpty(apdat.lordData_);
		Assert.NotEmpty(apdat.characters_);
	}
}
