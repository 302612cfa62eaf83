using System.Collections.Generic;
using Xunit;

// The start (example/), run as its README command runs it.
public class StartTests
{
	[Fact]
	public void TitleOpensAfterSplash()
	{
		var lines = new List<string>();
		bool opened = Program.Run(new[] { "60", "--until", "Menu_Opening" }, lines.Add);
		string run = string.Join("\n", lines);
		Assert.True(opened, run);
		int splash = lines.FindIndex(l => l.EndsWith("scene Splash"));
		int ui = lines.FindIndex(l => l.EndsWith("scene UIScene"));
		int title = lines.FindIndex(l => l.EndsWith("open  Menu_Opening"));
		Assert.True(splash >= 0 && ui > splash && title > ui, run);
	}
}
