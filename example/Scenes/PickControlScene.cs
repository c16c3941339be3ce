/*
 * Builds a 5 x 5 grid of pick objects under one PickBonusControl and plays it. Picks go in index
 * order until one reveals a pooper, which is judged by an empty child text after one second. The
 * scene then waits for the unpicked objects to show greyed clips and for gamesPlayed to reach 1,
 * and it picks once more in the restarted game.
 */
using System;
using System.Linq;
using UnityEngine;

// Scene "pickcontrol": PickBonusControl with its 25 pick objects (5 x 5), each with a TouchScript, a
// collider and the animations the scene's artists made for it (intro, reveal, pooper and their greyed frames).
public sealed class PickControlScene
{
	public PickBonusControl control;
	public GameObject[] picks;

	public static PickControlScene Build()
	{
		var scene = new PickControlScene();
		Host.LoadScene(() =>
		{
			var bonusGo = new GameObject("PickBonus");
			scene.picks = new GameObject[25];
			for (int i = 0; i < 25; i++)
			{
				var pick = new GameObject("Pick" + i);
				pick.transform.parent = bonusGo.transform;
				// Column i % 5 and row i / 5 are centred on 2 and spaced 150 apart. For example, i
				// = 7 gives (0, 150, 0), and i = 0 gives (-300, 300), the top-left corner.
				pick.transform.localPosition = new Vector3((i % 5 - 2) * 150, (2 - i / 5) * 150, 0);
				pick.AddComponent<MeshFilter>();
				pick.AddComponent<MeshRenderer>();
				pick.AddComponent<BoxCollider>();
				pick.AddComponent<TouchScript>();
				Animation anim = pick.AddComponent<Animation>();
				anim.AddClip(Host.AnimationClip("intro", 0.25f), "intro");
				anim.AddClip(Host.AnimationClip("reveal", 0.7f), "reveal");
				anim.AddClip(Host.AnimationClip("pooper", 0.25f), "pooper");
				// Only the two greyed clips loop; intro, reveal and pooper play once.
				anim.AddClip(Host.AnimationClip("grey_reveal", 0.1f, WrapMode.Loop), "grey_reveal");
				anim.AddClip(Host.AnimationClip("grey_pooper", 0.1f, WrapMode.Loop), "grey_pooper");
				scene.picks[i] = pick;
			}
			scene.control = bonusGo.AddComponent<PickBonusControl>();
			scene.control.goPickArray = scene.picks;
			scene.control.desiredResolution = new Vector2(800, 800);
			scene.control.font = new Font { name = "Arial" };
			scene.control.fontMaterial = new Material(new Shader { name = "GUI/Text Shader" }) { name = "FontMaterial" };
		});
		return scene;
	}

	public string Text(int i)
	{
		// The pick must have a child named "text" with a TextMesh; otherwise Find returns null and
		// this throws.
		return picks[i].transform.Find("text").GetComponent<TextMesh>().text;
	}

	public string Shown(int i)
	{
		Animation anim = picks[i].GetComponent<Animation>();
		// The greyed clips are checked first, and "-" is shown when none of the five is playing.
		string clip = new[] { "grey_reveal", "grey_pooper", "reveal", "pooper", "intro" }.FirstOrDefault(anim.IsPlaying) ?? "-";
		return i + ":" + clip + (Text(i).Length > 0 ? " " + Text(i) : "");
	}

	/// <summary>Clicks pick i and waits for its reveal; true when it revealed a pooper.</summary>
	public bool Pick(int i)
	{
		Host.Click(picks[i]);
		Host.Run(1f);
		bool pooper = Text(i).Length == 0;
		Console.WriteLine("[host] pick " + i + ": " + (pooper ? "pooper" : "award " + Text(i)) + ", totalCreditsWon " + control.totalCreditsWon);
		return pooper;
	}

	public static void Run()
	{
		Host.Reset();
		// A fixed seed keeps the sequence of picks and awards the same on every run.
		Host.Seed(4);
		PickControlScene scene = Build();
		Host.Run(0.5f);

		int i = 0;
		// The loop depends on a pooper among the 25 picks. When it stops, i is one past the
		// pooper's index, so Skip(i) and Range(i, 25 - i) cover only the unpicked objects.
		while (!scene.Pick(i++))
		{
		}
		Host.RunUntil(() => scene.picks.Skip(i).All(p => p.GetComponent<Animation>().IsPlaying("grey_reveal") || p.GetComponent<Animation>().IsPlaying("grey_pooper")), 5f);
		Console.WriteLine("[host] revealed greyed: " + string.Join(", ", Enumerable.Range(i, 25 - i).Select(scene.Shown)));
		Host.RunUntil(() => scene.control.gamesPlayed == 1, 5f);
		Host.Step();
		Console.WriteLine("[host] bonus restarted: gamesPlayed " + scene.control.gamesPlayed + ", totalCreditsWon " + scene.control.totalCreditsWon +
			", averageCreditsWon " + scene.control.averageCreditsWon + ", texts cleared: " + Enumerable.Range(0, 25).All(k => scene.Text(k).Length == 0) +
			", " + scene.Shown(0));
		Host.Run(0.5f);
		scene.Pick(0);
	}
}
