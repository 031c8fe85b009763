using RDR2;
using RDR2.Native;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

// The stand-in's game state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RDR1_Wanted_Music.Tests
{
	public class WantedMusicTests
	{
		private readonly Script script;

		public WantedMusicTests()
		{
			Directory.SetCurrentDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "game"));
			Host.Witnesses = Host.Incident = Game.InMission = Game.Player.Character.IsDead = false;
			Host.WantedScore = 0;
			AUDIO.Flags.Clear();
			AUDIO.MusicEvent = null;
			script = Host.Start().Single();
		}

		private T Field<T>(string name)
		{
			return (T)script.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(script);
		}

		[Fact]
		public void FirstTickGivesOpenWorldMusicBack()
		{
			AUDIO.Flags["OpenWorldMusicDisabled"] = true;
			script.RaiseTick();
			Assert.False(AUDIO.Flags["OpenWorldMusicDisabled"]);
			Assert.Equal(1, Field<int>("music"));
		}
	}
}
