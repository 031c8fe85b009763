// Stand-in for the game and its .NET script host, which can't run here. It holds the game state that
// the scripts read, loads each Script subclass from scripts/*.dll, raises its Tick every Interval ms,
// sets the game state from typed commands and raises Aborted on quit. Only what the scripts call.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace RDR2
{
	public abstract class Script
	{
		public event EventHandler Tick;
		public event KeyEventHandler KeyDown;
		public event EventHandler Aborted;
		public int Interval;

		protected void Wait(int ms)
		{
			Thread.Sleep(ms);
		}

		public void RaiseTick()
		{
			Tick?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseAborted()
		{
			Aborted?.Invoke(this, EventArgs.Empty);
		}
	}

	public class Entity
	{
		public bool IsDead;
	}

	public class Ped : Entity
	{
	}

	public class Player
	{
		public Ped Character = new Ped();

		public bool IsDead
		{
			get { return Character.IsDead; }
		}
	}

	public static class Game
	{
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static int start;
		public static bool InMission;
		public static Player Player = new Player();

		// The game's clock in ms; it moves with real time.
		public static int GameTime
		{
			get { return start + (int)clock.ElapsedMilliseconds; }
			set { start = value - (int)clock.ElapsedMilliseconds; }
		}
	}

	public static class Host
	{
		public static bool Witnesses;
		public static int WantedScore;
		public static bool Incident;

		// Run in the game folder. The scripts name their files Windows-style, relative to that folder,
		// so each file under scripts/'s subfolders is copied to its backslash-joined name there.
		// SoundPlayer plays to the null sound card of asound.conf.
		public static List<Script> Start()
		{
			Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", Path.GetFullPath("asound.conf"));
			foreach (string file in Directory.GetFiles("scripts", "*", SearchOption.AllDirectories))
			{
				if (Path.GetDirectoryName(file) != "scripts")
				{
					File.Copy(file, file.Replace('/', '\\'), true);
				}
			}
			return Directory.GetFiles("scripts", "*.dll").Select(Assembly.LoadFrom).SelectMany(a => a.GetTypes())
				.Where(t => t.IsSubclassOf(typeof(Script)) && !t.IsAbstract)
				.Select(t => (Script)Activator.CreateInstance(t)).ToList();
		}

		private static bool Command(string line)
		{
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length != 2)
			{
				return false;
			}
			bool on = words[1] == "on";
			if (!on && words[1] != "off" && words[0] != "wanted")
			{
				return false;
			}
			switch (words[0])
			{
				case "witnesses":
					Witnesses = on;
					return true;
				case "incident":
					Incident = on;
					return true;
				case "mission":
					Game.InMission = on;
					return true;
				case "dead":
					Game.Player.Character.IsDead = on;
					return true;
				case "wanted":
					int score;
					if (!int.TryParse(words[1], out score))
					{
						return false;
					}
					WantedScore = score;
					return true;
			}
			return false;
		}

		private static void Main()
		{
			List<Script> scripts = Start();
			foreach (Script script in scripts)
			{
				new Thread(() =>
				{
					while (true)
					{
						script.RaiseTick();
						Thread.Sleep(script.Interval);
					}
				}) { IsBackground = true }.Start();
			}
			for (string line = Console.ReadLine(); line != null && line != "quit"; line = Console.ReadLine())
			{
				if (!Command(line))
				{
					Console.WriteLine("unknown or malformed command: " + line);
				}
			}
			foreach (Script script in scripts)
			{
				script.RaiseAborted();
			}
		}
	}
}

namespace RDR2.Native
{
	public static class AUDIO
	{
		public static Dictionary<string, bool> Flags = new Dictionary<string, bool>();
		public static string MusicEvent;

		public static void SET_AUDIO_FLAG(string flag, bool value)
		{
			bool old;
			if (!Flags.TryGetValue(flag, out old) || old != value)
			{
				Console.WriteLine("SET_AUDIO_FLAG " + flag + " " + value);
			}
			Flags[flag] = value;
		}

		public static void TRIGGER_MUSIC_EVENT(string name)
		{
			if (name != MusicEvent)
			{
				Console.WriteLine("TRIGGER_MUSIC_EVENT " + name);
			}
			MusicEvent = name;
		}
	}

	public static class LAW
	{
		public static bool ARE_WITNESSES_ACTIVE(Player player)
		{
			return Host.Witnesses;
		}

		public static int GET_WANTED_SCORE(Player player)
		{
			return Host.WantedScore;
		}

		public static bool IS_LAW_INCIDENT_ACTIVE(Player player)
		{
			return Host.Incident;
		}
	}

	public static class MISC
	{
		// Upper bound exclusive. A test may put its own Random here.
		public static Random Random = new Random();

		public static int GET_RANDOM_INT_IN_RANGE(int min, int max)
		{
			return Random.Next(min, max);
		}
	}
}
