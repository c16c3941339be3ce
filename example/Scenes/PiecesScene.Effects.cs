/*
 * Builds four effects for the "pieces" scene and runs each in turn. These are the tornado with its
 * shader updater and tagged rainbow renderers, a water bucket, a moving coin sprite and a particle
 * tracer. Effects registers callbacks that print progress, starts each effect, runs frames and
 * prints positions, shader globals, shader names and particle counts. Both reachedStopCB and
 * bucketDoneCB close over local state, namely the reached list and start time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Scene "pieces", effects: the tornado over five reel stops with its rainbow shader globals, the water
// bucket, a sprite moving to its destination, a particle tracer around a box.
public sealed partial class PiecesScene
{
	public TornadoController tornado;
	public TornadoShaderUpdate tornadoShader;
	public Renderer rainbow, rainbowTrans;
	public BucketController bucket;
	public SgoMove mover;
	public ParticleBoxTracer tracer;

	void BuildEffects()
	{
		var tornadoGo = new GameObject("Tornado");
		Child(tornadoGo, "Funnel").AddComponent<MeshRenderer>();
		// The swirl clip loops, so it keeps playing until something stops it.
		Anim(tornadoGo, "swirl", 1f).clip.wrapMode = WrapMode.Loop;
		tornadoShader = tornadoGo.AddComponent<TornadoShaderUpdate>();
		tornadoShader.rainbowShader = Shader.Find("Custom/Rainbow");
		tornadoShader.rainbowTransShader = Shader.Find("Custom/RainbowTransparent");
		tornadoShader.rainbowTransMaterials = new[] { new Material(Shader.Find("Unlit/Transparent")) { name = "ReelFrame" } };
		tornado = tornadoGo.AddComponent<TornadoController>();
		tornado.tornadoUpdate = tornadoShader;
		tornado.tVel = 2000f;
		// Reel stops are at x -400, -200, 0, 200 and 400, between the tornado's sides at -700 and
		// 700.
		tornado.reelStops = Enumerable.Range(0, 5).Select(i => Point("ReelStop" + i, (i - 2) * 200)).ToArray();
		tornado.leftSide = Point("TornadoLeft", -700);
		tornado.rightSide = Point("TornadoRight", 700);
		rainbow = Tagged("Background", "RAINBOW", "Unlit/Texture");
		rainbowTrans = Tagged("Glow", "RAINBOW_TRANS", "Unlit/Transparent");

		bucket = new GameObject("BucketController").AddComponent<BucketController>();
		bucket.bucketGo = Child(bucket.gameObject, "Bucket");
		Anim(bucket.bucketGo, "tip", 2f);
		Child(bucket.bucketGo, "BucketMesh").AddComponent<MeshRenderer>();
		bucket.waterSystem = Child(bucket.gameObject, "Water").AddComponent<ParticleSystem>();

		SpriteGameObject card = SpriteGameObject.CreateSpriteGameObject("COIN");
		card.name = "MovingCoin";
		mover = card.gameObject.AddComponent<SgoMove>();

		tracer = new GameObject("BoxTracer").AddComponent<ParticleBoxTracer>();
		tracer.particleSystem = Child(tracer.gameObject, "Sparkles").AddComponent<ParticleSystem>();
	}

	static Transform Point(string name, float x)
	{
		var go = new GameObject(name);
		go.transform.position = new Vector3(x, 0, 0);
		return go.transform;
	}

	static Renderer Tagged(string name, string tag, string shader)
	{
		// The tag is set in the initializer, and the material is named after the object so that
		// its shader can be reported later.
		var go = new GameObject(name) { tag = tag };
		Renderer r = go.AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material(Shader.Find(shader)) { name = name };
		return r;
	}

	string Rainbow()
	{
		return "_minSat " + F(Host.ShaderGlobal("_minSat")) + ", background shader " + rainbow.sharedMaterial.shader.name + ", glow shader " +
			rainbowTrans.sharedMaterial.shader.name + ", frame shader " + tornadoShader.rainbowTransMaterials[0].shader.name;
	}

	public void Effects()
	{
		Show("-- effects");
		var reached = new List<int>();
		// Every stop reported is recorded, and the RunUntil below treats a reported -1 as the end
		// of the run.
		tornado.reachedStopCB = stop =>
		{
			reached.Add(stop);
			Show("reachedStopCB(" + stop + ") at x=" + F(tornado.transform.position.x) + ", _worldX1 " + F(Host.ShaderGlobal("_worldX1")));
		};
		// A fixed seed keeps the tornado's run the same on every execution.
		Host.Seed(7);
		tornado.Perform(new List<int> { 1, 3 });
		Host.Step(2);
		Show("TornadoController.Perform(stops 1,3): funnel shown " + tornado.GetComponentInChildren<Renderer>().enabled + ", " + Rainbow() +
			", playing " + Playing());
		// The wait is up to 20 s for the -1 report, and one more frame follows before the funnel
		// is checked.
		Host.RunUntil(() => reached.Contains(-1), 20f);
		Host.Step();
		Show("tornado done at x=" + F(tornado.transform.position.x) + ": funnel shown " + tornado.GetComponentInChildren<Renderer>().enabled);
		tornado.FadeOffEffect();
		Host.Run(1.5f);
		Show("FadeOffEffect: " + Rainbow());

		// The start time is captured by the callback, so the printed delay is measured from the
		// DoBucket call.
		float start = Time.time;
		bucket.bucketDoneCB = () => Show("bucketDoneCB after " + F(Time.time - start) + " s");
		bucket.DoBucket();
		// 2.1 s covers the 2 s tip clip plus a little slack before the water and splash sound are
		// read.
		Host.Run(2.1f);
		Show("BucketController.DoBucket, after 2 s: water " + bucket.waterSystem.isPlaying + ", splashfx playing " + soundMgr.SoundPlaying("splashfx"));
		Host.Run(0.5f);

		// The listener is registered before MoveCard so that it can hear the move start.
		mover.RegisterMoveStarted(listener);
		mover.MoveCard(new Vector3(-300, 0, 0), new Vector3(300, 100, 0), 600f, 0.5f);
		Host.Run(0.6f);
		Show("SgoMove from (-300,0) to (300,100) at 600/s after 0.5 s wait: after 0.6 s at " + mover.transform.position + ", in motion " + mover.IsInMotion);
		start = Time.time;
		// Timing restarts here, and the move gets up to 3 s more to finish.
		Host.RunUntil(() => mover.DoneMoving, 3f);
		Show("SgoMove done after another " + F(Time.time - start) + " s at " + mover.transform.position);

		ParticleSystem sparkles = tracer.particleSystem;
		// Five points close a 200 x 100 rectangle centred on the origin; the last point repeats
		// the first.
		tracer.StartParticles(new[] { new Vector3(-100, -50, 0), new Vector3(100, -50, 0), new Vector3(100, 50, 0), new Vector3(-100, 50, 0), new Vector3(-100, -50, 0) });
		Host.Step();
		Show("ParticleBoxTracer: 1 frame: " + sparkles.particleCount + " emitted, emitter at " + sparkles.transform.position);
		Host.Step();
		Show("2 frames: " + sparkles.particleCount + " emitted, emitter at " + sparkles.transform.position);
		// Particle counts are read one frame after StopParticles to show what remains.
		tracer.StopParticles();
		Host.Step();
		Show("StopParticles, a frame later: " + sparkles.particleCount + " emitted");
	}
}
