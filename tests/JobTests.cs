/*
 * Checks the motorcycle scripts end to end. Each test lays out the scene through Ride.Build, feeds
 * lines through Ride.Play, and matches fields of the returned state lines or text written to the
 * console. The scene, clock and keys are static, so every Play call starts over through Build's
 * reset, and a second Play in one test drops everything the first did. Standard output and error
 * go to one captured writer, so tests can look for printed LoadLevel and OpenURL lines and for
 * SendMessage's missing-receiver error.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of the scripts, each played through the example's scene and line handling.
public class JobTests {

	// Lays out the scene anew and plays the lines; gives the state line after each and what was printed.
	static string[] Play(out string printed, params string[] lines){
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		Console.SetError(output);
		Ride.Build();
		string[] states = lines.Select(Ride.Play).ToArray();
		printed = output.ToString();
		return states;
	}

	static void Has(string state, params string[] values){
		foreach (string value in values)
			Assert.Contains(value + " ", state + " ");
	}

	[Fact]
	public void DriveSpinsTheRearWheelAndSetsTheEngineSound(){
		string[] states = Play(out _, "5 UpArrow", "60 UpArrow", "10");
		Has(states[0], "rear=-4.8", "front=0.0", "throttle=1.0", "idle=0.0", "exhaust=20", "pitch=1.01");
		Has(states[1], "rear=-60.0", "pitch=1.50");
		Has(states[2], "throttle=0.5", "idle=0.2", "exhaust=1", "pitch=1.10");

		states = Play(out _, "5 DownArrow", "60 DownArrow");
		Has(states[0], "rear=2.4");
		Has(states[1], "rear=30.0");
	}

	[Fact]
	public void LeanTurnsFasterOnTheGroundAndLiftsAtSpeed(){
		// rearGround is a public field, so Set assigns it rather than sending a message.
		string[] states = Play(out _, "Motorcycle rearGround true", "2 LeftArrow", "Space", "2 LeftArrow");
		Has(states[1], "spin=0.008", "lift=0.0");
		Has(states[3], "spin=0.024", "lift=22.4");

		// A new Play rebuilds the scene, so this runs on a fresh bike, not the leaned one above.
		Has(Play(out _, "2 RightArrow")[0], "inAir=True", "spin=-0.004");
	}

	[Fact]
	public void OllieWaitsASecondBetweenHops(){
		string[] states = Play(out _, "Space", "1", "Space", "50", "Space");
		Has(states[0], "lift=20.0");
		Has(states[2], "lift=20.0");
		Has(states[4], "lift=40.0");
	}

	[Fact]
	public void BoostLastsTwoSecondsFromTheLastCall(){
		string[] states = Play(out _, "1", "Motorcycle Boost 2", "2 UpArrow", "48", "Motorcycle Boost 3", "98", "3");
		Has(states[1], "max=120");
		Has(states[2], "rear=-2.4");
		Has(states[4], "max=180");
		Has(states[5], "max=180");
		Has(states[6], "max=60");
	}

	[Fact]
	public void GroundReportsReachTheGuiOnAChangeOnly(){
		string[] states = Play(out string printed, "1", "Motorcycle rearGround true", "1", "Motorcycle rearGround false", "1",
			"GUI onGround true", "1", "Motorcycle rearGround true", "1", "GUI onGround false", "1");
		Has(states[0], "inAir=True", "ground=False");
		Has(states[2], "inAir=False", "ground=True");
		Has(states[4], "inAir=True", "ground=False");
		Has(states[6], "ground=True");
		Has(states[10], "inAir=False", "ground=False");
		// SendMessage writes this text when no script has the method, so every message above found
		// a receiver.
		Assert.DoesNotContain("has no receiver", printed);
	}

	[Fact]
	public void CrashThrowsTheRiderOnce(){
		string[] states = Play(out string printed, "2 LeftArrow", "Space", "Motorcycle Crashed", "5 UpArrow", "60", "Motorcycle Ollie", "Motorcycle Crashed");
		Has(states[2], "crashed=True", "rider=100.0", "menu=True", "throttle=0.0", "idle=0.0", "camera=2.0");
		Motorcycle_Controller bike = Motorcycle_Controller.Instance;
		Assert.Equal(0.04f, bike.rider.angularVelocity.z, 4);
		Assert.False(bike.spine.isKinematic);
		Has(states[3], "rear=0.0", "throttle=0.0", "exhaust=1", "camera=2.0");
		Has(states[6], "lift=40.0", "rider=100.0");
		Assert.DoesNotContain("has no receiver", printed);
	}

	[Fact]
	public void MenuKeysRestartOnlyWhileControllable(){
		Play(out string printed, "R", "Motorcycle Crashed", "1", "R", "Escape");
		// printed holds exactly these two lines in this order, so one of the two R presses prints
		// nothing.
		Assert.Equal(new[] { "LoadLevel Level1", "LoadLevel LevelSelect" }, printed.Split('\n', StringSplitOptions.RemoveEmptyEntries));
	}

	[Fact]
	public void CrouchRampsTheCalvesAndHands(){
		string[] states = Play(out _, "1", "Motorcycle crouch true", "25", "10", "Motorcycle crouch false", "35");
		Has(states[2], "calf=50", "hand=70");
		Has(states[3], "calf=50", "hand=90");
		Has(states[5], "calf=0", "hand=20");
	}

	[Fact]
	public void MobileFlagsDriveAndTheKeyboardIsIgnored(){
		string[] states = Play(out _, "1", "Motorcycle forMobile true", "Motorcycle accelerate true", "Motorcycle left true", "2 DownArrow RightArrow");
		Has(states[4], "rear=-2.4", "spin=0.008", "throttle=1.0");
	}

	[Fact]
	public void UnFreezeWheelsLetsTheFrontWheelTurn(){
		Has(Play(out _, "1", "Motorcycle UnFreezeWheels", "3 UpArrow")[2], "front=-2.4", "rear=-2.4");
	}

	[Fact]
	public void CameraFollowsTheBody(){
		string[] states = Play(out _, "Space", "10");
		Has(states[0], "camera=2.0");
		Has(states[1], "camera=6.0");
	}

	[Fact]
	public void MoreGamesOpensThePlatformsPageOnly(){
		// Enum.Parse takes "7" as the value 7 even if no member has it. printed must then hold a
		// single OpenURL line.
		Play(out string printed, "MoreGamesButton Platform GooglePlay", "MoreGamesButton OpenStore", "MoreGamesButton Platform 7", "MoreGamesButton OpenStore");
		Assert.Equal("OpenURL https://play.google.com/store/apps/developer?id=SamplePublisher", printed.Trim());
	}
}
