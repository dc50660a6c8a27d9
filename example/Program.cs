// The host's part that Unity would play: builds the scene, runs about 60 frames a second and
// turns each key typed in the terminal into a key press of that frame.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

Program.BuildScene();
var clock = Stopwatch.StartNew();
var last = 0f;
while (!Application.HasQuit) {
  Thread.Sleep(16);
  var keys = new List<KeyCode>();
  while (Console.KeyAvailable) {
    keys.Add((KeyCode)Console.ReadKey(true).KeyChar);
  }
  var now = (float)clock.Elapsed.TotalSeconds;
  Scene.Step(now - last, keys.ToArray());
  last = now;
}

public partial class Program
{
  /// <summary>
  /// Builds the scene that Main and Player expect, from an empty one.
  /// </summary>
  public static void BuildScene()
  {
    Scene.Objects.Clear();
    Application.HasQuit = false;
    var blackStar = Prefab("BlackStar");

    var main = new GameObject { name = "Main" }.AddComponent<Main>();
    main.CubeShader = new Shader();
    main.BlackStarPrefab = blackStar;

    var player = new GameObject { name = "Player" };
    player.AddComponent<Camera>();
    Sound(player, "PulseRainbowShot", 1.5f);
    Sound(player, "CantShoot", 0.3f);
    var script = player.AddComponent<Player>();
    script.Font = new Font();
    script.BlackStarPrefab = blackStar;
    script.PulsePrefab = Prefab("Pulse");

    Scene.Objects.Add(main.gameObject);
    Scene.Objects.Add(player);
  }

  /// <summary>
  /// Prefabs stay out of the running scene; Instantiate puts their copies in.
  /// </summary>
  static GameObject Prefab(string name)
  {
    var go = new GameObject { name = name };
    go.AddComponent<Rigidbody>();
    return go;
  }

  // The clips are blank placeholders: only their names and lengths are used.
  static void Sound(GameObject go, string name, float length)
  {
    go.AddComponent<AudioSource>().clip = new AudioClip { name = name, length = length };
  }
}
