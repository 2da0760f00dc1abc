/*
 * Checks that a new Morris1 gets MorrisEngine_1 rather than MorrisEngine_0 as its engine, ignores
 * the Jaguar part, and leaves the fourth upgrade slot null.
 */
using Xunit;

public class DataTests
{
	[Fact]
	public void AddingACarFitsTheLastOwnedPartOfEachTypeInTheUpgradeList()
	{
		SaveManager.CCSave save = new SaveManager.CCSave();
		foreach (string id in new[] { "MorrisChassis_0", "MorrisEngine_0", "MorrisEngine_1", "MorrisWheels_0", "JaguarEngine_2" })
		{
			save.AddUpgrade(id);
		}
		save.AddCar(0, "Morris1");

		string[] parts = save.GetSelectedUpgrades(0, "Morris1");
		Assert.Equal("MorrisChassis_0", parts[0]);
		Assert.Equal("MorrisEngine_1", parts[1]);
		Assert.Equal("MorrisWheels_0", parts[2]);
		Assert.Null(parts[3]);
	}
}
