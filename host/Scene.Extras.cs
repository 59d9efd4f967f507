using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScene
{
	/// <summary>The shaders of the post-processing package that the build holds, for MaterialFactory's Shader.Find.</summary>
	static readonly string[] postFxShaders =
	{
		"Hidden/Post FX/Uber Shader", "Hidden/Post FX/Blit", "Hidden/Post FX/Bloom", "Hidden/Post FX/Motion Blur",
		"Hidden/Post FX/Depth Of Field", "Hidden/Post FX/Ambient Occlusion", "Hidden/Post FX/Fog", "Hidden/Post FX/FXAA",
		"Hidden/Post FX/Temporal Anti-aliasing", "Hidden/Post FX/Eye Adaptation", "Hidden/Post FX/Lut Generator",
		"Hidden/Post FX/Grain Generator", "Hidden/Post FX/Screen Space Reflection", "Hidden/Post FX/Builtin Debug Views",
	};

	/// <summary>What the wheel's motion vectors show on screen: the material's motion amount, nothing while it is 0.</summary>
	class MotionReadout : MonoBehaviour
	{
		public Renderer source;
		public Text text;
		void LateUpdate()
		{
			float amount = source.material.GetFloat(Shader.PropertyToID("_MotionAmount"));
			text.text = amount == 0 ? "" : "Motion amount " + amount.ToString("0.00");
		}
	}

	/// <summary>The demo dialog and objects (--demo), the contest counter (--contest), the info dialogs, the wheel example.</summary>
	static partial void BuildExtras()
	{
		if (demo) BuildDemo();
		if (contest) BuildContest();
		BuildInfoDialogs();
		BuildWheel();
		foreach (string shader in postFxShaders) Shader.Register(shader);
	}

	static void BuildDemo()
	{
		GameObject d = gui.demoMessage;
		DemoMessage m = Add<DemoMessage>(d);
		m.audioSource = Sound(d);
		m.audioSource.playOnAwake = false;
		m.moveSound = Clip("Demo move", 0.2f);
		m.pressSound = Clip("Demo press", 0.2f);
		Label("DemoMessageText", d.transform, "You played the demo. The full game holds the whole temple, three game modes and every platform.");
		Label("DemoUpgradeText", d.transform, "Upgrade");
		m.upgradeArrows = Label("DemoUpgradeArrows", d.transform, ">         <").gameObject;
		Label("DemoCloseText", d.transform, "Close");
		m.closeArrows = Label("DemoCloseArrows", d.transform, ">       <", false).gameObject;

		// The dialog opens on first play: its activator wakes with the game and waits a second of play.
		DemoActivator show = Add<DemoActivator>(Obj("DemoMessageActivator", gameContainer.transform));
		show.neededCollectibles = new Collectible[0];
		show.objectToActivate = d;
		show.activationDelay = 1f;

		// A gate at the east edge of the Original start room that opens once its coin is taken.
		LevelScreen start = startRooms[0];
		GameObject coinObject = Obj("DemoCoin", start.transform, -40, -52);
		Drawn(coinObject);
		Box(coinObject, 8, 8, true);
		Sound(coinObject, Clip("Demo coin", 0.5f)).playOnAwake = false;
		Anim(coinObject, ("Collected", true, "Hidden")).behaviours["Hidden"] = new CollectibleAnimatorBehavior();
		Coin coin = Add<Coin>(coinObject);
		coin.coinId = 900;
		coin.lockedId = true;
		coin.coinType = GameProgress.GameMode.Original;
		coin.myLevel = start;
		GameObject gate = Floor(start.transform, 112, 10, 16, 140);
		gate.name = "DemoGate";
		Label("DemoGateText", gate.transform, "Demo: take the coin to open the way");
		DemoActivator open = Add<DemoActivator>(Obj("DemoGateActivator", start.transform));
		open.activate = false;
		open.neededCollectibles = new Collectible[] { coin };
		open.objectToActivate = gate;

		// The demo's own start point, where GameProgress puts the Original respawn after a load.
		Room("Demo start", GameProgress.GameMode.Original, -2, 2);
	}

	static void BuildContest()
	{
		ContestCounter c = Add<ContestCounter>(Obj("ContestCounter", gameContainer.transform));
		c.totalTime = 300;
		c.counterContainer = Ui("ContestCounterContainer", c.transform);
		c.counterText = Label("ContestTime", c.counterContainer.transform, "05:00");
		c.resultsContainer = Ui("ContestResults", c.transform, false);
		Picture("ContestResultsBackground", c.resultsContainer.transform);
		c.resultsText = Label("ContestResultsText", c.resultsContainer.transform);
		// The chalice and the golden spider are amulets but no scrolls.
		c.secretScrolls = gameContainer.GetComponentsInChildren<Amulet>(true).Where(a => a != progress.chalice && a != progress.goldenSpider).ToArray();
	}

	/// <summary>The dialogs the platform layers open: controller disconnected, sign-in required, user signed out.</summary>
	static void BuildInfoDialogs()
	{
		// Their canvas outlives scene loads: the controller message keeps its parent, and a reloaded scene's copy
		// destroys its own; the signed-out message finishes its exit after the reload.
		Transform root = Ui("InfoDialogsCanvas", null).transform;
		GameObject cm = Ui("ControllerMessage", root);
		Sound(cm).playOnAwake = false;
		ControllerMessage controller = Add<ControllerMessage>(cm);
		controller.buttonPressSound = Clip("Controller message press", 0.2f);
		Label("ControllerMessageText", cm.transform, "The controller was disconnected. Connect it and press Submit to go on.");
		controller.continueButton = Button("ControllerContinueButton", cm.transform, "Continue").gameObject;

		GameObject sr = Ui("UserSignInRequiredMessage", root);
		Sound(sr).playOnAwake = false;
		UserSignInRequiredMessage signIn = Add<UserSignInRequiredMessage>(sr);
		signIn.buttonPressSound = Clip("Sign in message press", 0.2f);
		Label("UserSignInRequiredText", sr.transform, "A signed-in user is needed to play. Sign in and press Submit.");
		signIn.continueButton = Button("SignInContinueButton", sr.transform, "OK").gameObject;

		GameObject so = Ui("UserSignedOutMessage", root);
		Sound(so).playOnAwake = false;
		UserSignedOutMessage signedOut = Add<UserSignedOutMessage>(so);
		signedOut.titleText = Label("SignedOutTitle", so.transform, "The user signed out").gameObject;
		signedOut.savingText = Label("SignedOutSaving", so.transform, "Saving your progress...").gameObject;
		signedOut.savedText = Label("SignedOutSaved", so.transform, "Your progress is saved.").gameObject;
		signedOut.progressText = Label("SignedOutProgress", so.transform, "Progress since the last save will be lost.").gameObject;
		signedOut.exitingText = Label("SignedOutExiting", so.transform, "Exiting...").gameObject;
		signedOut.exitButton = Button("SignedOutExitButton", so.transform, "Exit").gameObject;
		signedOut.audioMixer = mixer;
		signedOut.buttonPressSound = Clip("Signed out press", 0.2f);
		signedOut.uwpTitleText = Label("SignedOutUserTitle", so.transform);
		signedOut.uwpText = Label("SignedOutUser", so.transform);
	}

	/// <summary>The post-processing example: a wheel spun by the arrow keys, its speed drawn as motion vectors.</summary>
	static void BuildWheel()
	{
		GameObject wheel = Obj("ExampleWheel", null, 0, -20000);
		Add<Rigidbody>(wheel);
		ExampleWheelController w = Add<ExampleWheelController>(wheel);
		w.acceleration = 30;
		w.motionVectorRenderer = Add<Renderer>(Obj("MotionVectors", wheel.transform));
		w.motionVectorRenderer.sharedMaterial = Mat("Motion vectors");
		MotionReadout readout = Add<MotionReadout>(wheel);
		readout.source = w.motionVectorRenderer;
		readout.text = Label("WheelMotionAmount", wheel.transform);
	}
}
