using System;
using System.IO;
using Xunit;

public class StartTests
{
	static string Run(string data)
	{
		StringWriter output = new StringWriter();
		TextWriter was = Console.Out;
		Console.SetOut(output);
		try
		{
			Assert.Equal(0, Program.Main(new[] { "--data", data }));
		}
		finally
		{
			Console.SetOut(was);
		}
		return output.ToString();
	}

	[Fact]
	public void ASecondRunPrintsThePrefsTheFirstSaved()
	{
		string data = World.Fresh();
		Assert.Contains("option/vibration=(none)", Run(data));
		World.Fresh();
		Assert.Contains("prefs from the last run: option/vibration=true option/battingControlB=true", Run(data));
	}
}
