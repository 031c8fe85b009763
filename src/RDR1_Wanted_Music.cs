using RDR2;
using RDR2.Native;
using System;
using System.Windows.Forms;
using System.Media;


namespace RDR1_Wanted_Music
{
	/// <summary>
	/// Script driven by a single state field, music: 0 reset, 1 idle, 2 witnessed, 3 wanted music
	/// looping, 4 waiting for a wanted score. Death handling runs on every tick, even during
	/// missions.
	/// </summary>
	public class RDR1_Wanted_Music : Script
	{
		private SoundPlayer soundPlayer = new SoundPlayer();
		
        double playtime = 0;

		private int music = 0;

		private int randomint = 0;

		private string startname = null;
		
		private int waitforfight = 0;
		
		private int deathcheck = 0;

		public RDR1_Wanted_Music()
		{
			base.Aborted += new EventHandler(OnShutdown);
			base.KeyDown += new KeyEventHandler(this.onKeyDown);
			base.Tick += new EventHandler(OnTick);
            // An interval of 1 ms makes OnTick run nearly every frame, so each state re-checks the
            // law natives continuously.
            this.Interval = 1;
		}

		private void OnTick(object sender, EventArgs evt)
		{
			
			if (Game.InMission == false)
			{				
				switch (music)
					{
						case 0:

							//these keep music from starting on startup

							RDR2.Native.AUDIO.SET_AUDIO_FLAG("OpenWorldMusicDisabled", false);
							// Creating a player here means soundPlayer is non-null before any
							// later Stop call, including the ones in the death check and
							// OnShutdown; before this state runs, the field's own player takes them.
							this.soundPlayer = new SoundPlayer();
							this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Austin2_Begin.wav";
							this.soundPlayer.Play();
							this.soundPlayer.Stop();
							// State 0 runs only once per reset. The death check sets music back to
							// 0 after respawn, so this re-enables open-world music.
							this.music = 1;
							break;
						case 1:

							//ready for action

							if (RDR2.Native.LAW.ARE_WITNESSES_ACTIVE(Game.Player) == true)
							{
								soundPlayer = new SoundPlayer();
								waitforfight = 0;

								// The upper bound is exclusive, so the values are 1..8, two for each
								// track.
								randomint = RDR2.Native.MISC.GET_RANDOM_INT_IN_RANGE(1,9);
								
								// Wait blocks this script for one second, so the next tick sees the
								// state from after the pause.
								Wait(1000); //music was overlapping

								if (randomint> 0 && randomint < 3)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Austin_Begin.wav";
								}
								if (randomint > 2 && randomint < 5)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Elizabeth_Begin.wav";
								}
								if (randomint > 4 && randomint < 7)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Austin2_Begin.wav";
								}
								if (randomint > 6 && randomint < 9)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Elizabeth2_Begin.wav";
								}

								// Stopping the game's music event and disabling open-world music
								// together keeps the game score from playing over the wav.
								RDR2.Native.AUDIO.TRIGGER_MUSIC_EVENT("MLLR5_STOP");
								RDR2.Native.AUDIO.SET_AUDIO_FLAG("OpenWorldMusicDisabled", true);

								this.soundPlayer.Play();
								music = 2;
							}

							// An else, so that witnesses and a wanted score in the same tick start
							// only the begin cue; the next tick, in state 2, plays the fight track.
							else if (RDR2.Native.LAW.GET_WANTED_SCORE(Game.Player) > 0)
							{
								soundPlayer = new SoundPlayer();

								randomint = RDR2.Native.MISC.GET_RANDOM_INT_IN_RANGE(1,9);

								Wait(1000);
								
								if (randomint> 0 && randomint < 3)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Austin_Fight.wav";
								}
								if (randomint > 2 && randomint < 5)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Elizabeth_Fight.wav";
								}
								if (randomint > 4 && randomint < 7)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Austin2_Fight.wav";
								}
								if (randomint > 6 && randomint < 9)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Elizabeth2_Fight.wav";
								}

								this.soundPlayer.PlayLooping();
								music = 3;
							}

							break;
						case 2:
							//triggered by witnesses active
							RDR2.Native.AUDIO.SET_AUDIO_FLAG("OpenWorldMusicDisabled", true);
							RDR2.Native.AUDIO.TRIGGER_MUSIC_EVENT("MLLR5_STOP");

							if (RDR2.Native.LAW.ARE_WITNESSES_ACTIVE(Game.Player) == false)
							{
								if (waitforfight == 0)
								{
                                    // Records only the first tick witnesses went inactive. A value
                                    // of 0 means not yet recorded.
                                    waitforfight = Game.GameTime;
								}
							}

							if (RDR2.Native.LAW.GET_WANTED_SCORE(Game.Player) > 0)
							{
								soundPlayer.Stop();
								// Reuses randomint from the begin cue, so the fight track matches
								// the begin track that was chosen.
								if (randomint> 0 && randomint < 3)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Austin_Fight.wav";
								}
								if (randomint > 2 && randomint < 5)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Elizabeth_Fight.wav";
								}
								if (randomint > 4 && randomint < 7)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Austin2_Fight.wav";
								}
								if (randomint > 6 && randomint < 9)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Elizabeth2_Fight.wav";
								}
								this.soundPlayer.PlayLooping();
								music = 3;
							}

							// waitforfight + 100000 is 100 seconds of game time after the
							// witnesses cleared. Then state 4 waits for a wanted score or for the
							// law incident to end.
							if (waitforfight != 0 && Game.GameTime > waitforfight + 100000)
							{
								music = 4;
							}
								
							break;
					case 3:
						//this one triggers when crimes are being observed or fight goes off
							RDR2.Native.AUDIO.SET_AUDIO_FLAG("OpenWorldMusicDisabled", true);
							RDR2.Native.AUDIO.TRIGGER_MUSIC_EVENT("MLLR5_STOP");
							if (RDR2.Native.LAW.GET_WANTED_SCORE(Game.Player) < 1 && RDR2.Native.LAW.GET_WANTED_SCORE(Game.Player) > -1)
							{
								RDR2.Native.AUDIO.SET_AUDIO_FLAG("OpenWorldMusicDisabled", false);
							}
							// Either a score below 1 or the incident ending returns to state 1.
							if (RDR2.Native.LAW.GET_WANTED_SCORE(Game.Player) < 1)
							{	
								soundPlayer.Stop();
								music = 1;
							}
							if (RDR2.Native.LAW.IS_LAW_INCIDENT_ACTIVE(Game.Player) == false)
							{	
								RDR2.Native.AUDIO.SET_AUDIO_FLAG("OpenWorldMusicDisabled", false);
								soundPlayer.Stop();
								music = 1;
							}
							break;
					case 4:
						//wait for a wanted score and set to state 3 or reset to 1
							RDR2.Native.AUDIO.SET_AUDIO_FLAG("OpenWorldMusicDisabled", true);
							RDR2.Native.AUDIO.TRIGGER_MUSIC_EVENT("MLLR5_STOP");
							if (RDR2.Native.LAW.GET_WANTED_SCORE(Game.Player) > 0)
							{
								soundPlayer.Stop();
								if (randomint> 0 && randomint < 3)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Austin_Fight.wav";
								}
								if (randomint > 2 && randomint < 5)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Elizabeth_Fight.wav";
								}
								if (randomint > 4 && randomint < 7)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Austin2_Fight.wav";
								}
								if (randomint > 6 && randomint < 9)
								{
									this.soundPlayer.SoundLocation = "scripts\\RDR1_Wanted_Music\\Elizabeth2_Fight.wav";
								}
								this.soundPlayer.PlayLooping();
								music = 3;
							}
                            if (RDR2.Native.LAW.IS_LAW_INCIDENT_ACTIVE(Game.Player) == false)
                            {
								RDR2.Native.AUDIO.SET_AUDIO_FLAG("OpenWorldMusicDisabled", false);
                                soundPlayer.Stop();
								music = 1;
                            }
							break;
						}
			}


			if (this.deathcheck < 1)
			{
				// Both the character entity and the player are checked, so either one reporting
				// dead latches deathcheck.
				if (((Entity)Game.Player.Character).IsDead)
				{
					deathcheck = 1;
				}

				if (Game.Player.IsDead)
				{
					deathcheck = 1;
				}
			}
			else if (this.deathcheck == 1)
			{
				this.soundPlayer.Stop();
				// The 6 second pause blocks the script while the player respawns, so no new music
				// starts during the death sequence.
				Wait(6000);
				this.music = 0;
				this.deathcheck = 0;
			}
		}

		private void OnShutdown(object sender, EventArgs e)
		{
			this.soundPlayer.Stop();
		}

		private void randomizer()
		{
			// Produces 0..2. Only 1 and 2 match a branch, giving "Austin". A 0 leaves startname
			// unchanged.
			randomint = RDR2.Native.MISC.GET_RANDOM_INT_IN_RANGE(0,3);

			if (randomint> 0 && randomint < 3)
			{
				startname = "Austin";
			}
			if (randomint> 2 && randomint < 5)
			{
				startname = "Elizabeth";
			}
			if (randomint > 4 && randomint < 7)
			{
				startname = "Austin2";
			}
			if (randomint > 6 && randomint < 9)
			{
				startname = "Elizabeth2";
			}
		}

		private void onKeyDown(object sender, KeyEventArgs e)
		{

		}


		private static void PlaySingle(string sound)
		{
			SoundPlayer player = new SoundPlayer();
			player.SoundLocation = sound;
			player.Play();
		}
	}
}
