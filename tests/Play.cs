// Plays the game through the example's host, as typed lines, for the tests.
using System;
using System.IO;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	public static string Folder;

	// A new phone: no saved data, the server seeded from the example's accounts.
	public static void NewPhone()
	{
		Folder = Path.Combine(Path.GetTempPath(), "shepherd-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Folder);
		Restart();
	}

	// The same phone started again: its PlayerPrefs and the server's state are kept.
	public static void Restart()
	{
		Host.Start(Path.Combine(Folder, "prefs.json"), Path.Combine(AppContext.BaseDirectory, "seed", "accounts.json"), Path.Combine(Folder, "state.json"));
	}

	public static string Do(params string[] lines)
	{
		StringBuilder said = new StringBuilder();
		foreach (string line in lines)
			said.Append(Host.Do(line));
		return said.ToString();
	}

	// The seeded returning player (tutorial done) signs in by recover, and the farm scene is up.
	public static void ReturningPlayer()
	{
		NewPhone();
		Do("press RecoverOpenButton", "type RecoverId 100000001", "type RecoverPass baa123", "press RecoverButton", "wait 3");
	}

	// Taps a sheep until its own observe panel opens (a sheep may be busy, or behind another one for a moment).
	public static void Observe(string sheep)
	{
		for (int i = 0; i < 8; i++)
		{
			Do("press " + sheep, "wait 1.1");
			bool open = ObservePanel.instance.gameObject.activeSelf;
			if (open && ObservePanel.subject != null && ObservePanel.subject.name.StartsWith(sheep)) return;
			Do(open ? "press CloseObserve" : "wait 1.5");
		}
		Assert.Fail(sheep + " never opened its observe panel\n" + Host.Show());
	}
}
