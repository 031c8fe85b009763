using RDR2;
using RDR2.Native;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Threading;
using Xunit;

// The stand-in's game state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RDR1_Wanted_Music.Tests
{
	public class WantedMusicTests : IDisposable
	{
		// Answers with the low or the high end of the range, so that the test knows the pick.
		private class Pick : Random
		{
			/// <summary>
			/// Fixed for each instance; tests that need the high end replace MISC.Random with a new
			/// Pick(true).
			/// </summary>
			private readonly bool high;

			public Pick(bool high)
			{
				this.high = high;
			}

			public override int Next(int min, int max)
			{
				// For Next(1, 4) this gives 3 when high and 1 when low; the other Random overloads
				// are not overridden and still draw at random.
				return high ? max - 1 : min;
			}
		}

		private readonly Script script;

		public WantedMusicTests()
		{
			// Host.Start reads scripts by relative path, so the working directory must first be
			// the game folder, four levels above the test binaries.
			Directory.SetCurrentDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "game"));
			// This state is static and outlives each test, so each test starts with no witnesses,
			// no incident, no mission, a living player and a score of 0.
			Host.Witnesses = Host.Incident = Game.InMission = Game.Player.Character.IsDead = false;
			Host.WantedScore = 0;
			AUDIO.Flags.Clear();
			AUDIO.MusicEvent = null;
			// Sets the clock's offset so GameTime reads 0 now and counts up from there.
			Game.GameTime = 0;
			MISC.Random = new Pick(false);
			// Single throws unless exactly one Script subclass is loaded.
			script = Host.Start().Single();
		}

		public void Dispose()
		{
			// Sound is null while the script has no player, so the test's music does not carry
			// into the next test.
			Sound?.Stop();
		}

		private T Field<T>(string name)
		{
			// GetField returns null for a name that does not exist, which makes this line throw a
			// NullReferenceException.
			return (T)script.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(script);
		}

		private SoundPlayer Sound
		{
			get { return Field<SoundPlayer>("soundPlayer"); }
		}

		private bool Stopped
		{
			get { return (bool)typeof(SoundPlayer).GetField("stopped", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Sound); }
		}

		private static string Track(string name)
		{
			// Matches the backslash-joined names that Host.Start copies the track files to.
			return @"scripts\RDR1_Wanted_Music\" + name + ".wav";
		}

		// Raises one tick, then lets the music that it started load, as the game would go on.
		private void Tick()
		{
			script.RaiseTick();
			// Gives up after 1000 ms without failing; a null player means there is nothing to wait
			// for.
			SpinWait.SpinUntil(() => Sound == null || Sound.IsLoadCompleted, 1000);
		}

		private void StartWantedMusic()
		{
			Tick();
			Host.WantedScore = 2;
			Host.Incident = true;
			Tick();
		}

		[Fact]
		public void FirstTickGivesOpenWorldMusicBack()
		{
			AUDIO.Flags["OpenWorldMusicDisabled"] = true;
			Tick();
			Assert.False(AUDIO.Flags["OpenWorldMusicDisabled"]);
			Assert.Equal(1, Field<int>("music"));
		}

		[Fact]
		public void WitnessedCrimePlaysTheBeginCueOfThePick()
		{
			Tick();
			Host.Witnesses = true;
			Tick();
			Assert.Equal(Track("Austin_Begin"), Sound.SoundLocation);
			Assert.True(AUDIO.Flags["OpenWorldMusicDisabled"]);
			Assert.Equal("MLLR5_STOP", AUDIO.MusicEvent);
			Assert.Equal(2, Field<int>("music"));
		}

		[Fact]
		public void WantedFromIdleLoopsTheFightTrackOfThePick()
		{
			MISC.Random = new Pick(true);
			StartWantedMusic();
			Assert.Equal(Track("Elizabeth2_Fight"), Sound.SoundLocation);
			Assert.False(Stopped);
			Assert.Equal(3, Field<int>("music"));
		}

		[Fact]
		public void WitnessesAndWantedInOneTickPlayTheCueThenItsFightTrack()
		{
			MISC.Random = new Pick(true);
			Tick();
			Host.Witnesses = true;
			Host.WantedScore = 1;
			Tick();
			Assert.Equal(Track("Elizabeth2_Begin"), Sound.SoundLocation);
			Assert.Equal(2, Field<int>("music"));
			Tick();
			Assert.Equal(Track("Elizabeth2_Fight"), Sound.SoundLocation);
			Assert.Equal(3, Field<int>("music"));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void WitnessedCrimeWithoutWantedScoreWaits100SecondsForOne(bool wanted)
		{
			Game.GameTime = 200000;
			Tick();
			Host.Witnesses = true;
			Host.Incident = true;
			Tick();
			Tick();
			Host.Witnesses = false;
			Tick();
			Assert.Equal(2, Field<int>("music"));
			// One ms past 100 s after the witnessed ticks.
			Game.GameTime += 100001;
			Tick();
			Assert.Equal(4, Field<int>("music"));
			if (wanted)
			{
				Host.WantedScore = 1;
				Tick();
				Assert.Equal(Track("Austin_Fight"), Sound.SoundLocation);
				Assert.Equal(3, Field<int>("music"));
			}
			else
			{
				Host.Incident = false;
				Tick();
				Assert.False(AUDIO.Flags["OpenWorldMusicDisabled"]);
				Assert.True(Stopped);
				Assert.Equal(1, Field<int>("music"));
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void WantedMusicEndsWithTheScoreOrTheIncident(bool scoreGone)
		{
			StartWantedMusic();
			if (scoreGone)
			{
				Host.WantedScore = 0;
			}
			else
			{
				Host.Incident = false;
			}
			Tick();
			Assert.True(Stopped);
			Assert.Equal(1, Field<int>("music"));
			Host.WantedScore = 0;
			Tick();
			Assert.False(AUDIO.Flags["OpenWorldMusicDisabled"]);
		}

		[Fact]
		public void InMissionOnlyTheDeathCheckRuns()
		{
			Game.InMission = true;
			Host.Witnesses = true;
			Game.Player.Character.IsDead = true;
			Tick();
			Assert.Empty(AUDIO.Flags);
			Assert.Equal(0, Field<int>("music"));
			Assert.Equal(1, Field<int>("deathcheck"));
			// Raised directly, so there is no wait for a track to load.
			script.RaiseTick();
			Assert.Equal(0, Field<int>("deathcheck"));
			script.RaiseAborted();
		}

		[Fact]
		public void DeathStopsTheMusicWaitsAndResets()
		{
			StartWantedMusic();
			Game.Player.Character.IsDead = true;
			Tick();
			Stopwatch wait = Stopwatch.StartNew();
			Tick();
			// The tick after death blocks for at least 6 s.
			Assert.True(wait.ElapsedMilliseconds >= 6000);
			Assert.True(Stopped);
			Assert.Equal(0, Field<int>("music"));
			Game.Player.Character.IsDead = false;
			Tick();
			Assert.False(AUDIO.Flags["OpenWorldMusicDisabled"]);
			Assert.Equal(1, Field<int>("music"));
		}

		[Fact]
		public void ShutdownStopsTheMusic()
		{
			StartWantedMusic();
			script.RaiseAborted();
			Assert.True(Stopped);
		}
	}
}
