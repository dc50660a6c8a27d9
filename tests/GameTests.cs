/*
 * Each test rebuilds the scene with Program.BuildScene, then drives it by calling Scene.Step
 * itself with fixed frame lengths and chosen keys. It checks the outcome through the scene
 * objects, the last GUI label and colour, the camera and Application.HasQuit. Scene, Time, GUI and
 * Application are static and shared, and Time.time is never reset, so each test measures time from
 * wherever the clock already stands.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// One class, so the tests run one at a time over the static stand-in.
public class GameTests
{
  /// <summary>
  /// A 0.05 s frame, 20 a second, so timed events land within one frame of their mark.
  /// </summary>
  const float Frame = 0.05f;
  static readonly KeyCode AnyKey = (KeyCode)'a';

  /// <summary>
  /// Steps whole frames until Time.time reaches the end, so it can overshoot by up to one frame;
  /// Run(0.9f) takes 18 frames, or 19 if float rounding leaves Time.time just short.
  /// </summary>
  static void Run(float seconds)
  {
    for (var end = Time.time + seconds; Time.time < end;) {
      Scene.Step(Frame);
    }
  }

  static GameObject[] Named(string name) => Scene.Objects.Where(o => o.name == name).ToArray();

  static GameObject[] Cubes() => Scene.Objects.Where(o => o.GetComponent<CubeData>() != null).ToArray();

  /// <summary>
  /// Distance from (0, 0, 600), the z at which the first test expects new cubes to appear.
  /// </summary>
  static float Distance(GameObject go)
  {
    var p = go.transform.position;
    return MathF.Sqrt(p.x * p.x + p.y * p.y + (p.z - 600) * (p.z - 600));
  }

  [Fact]
  public void CubesRainTenAFrameAndTheOldestGoPast4000()
  {
    Program.BuildScene();
    Scene.Step(Frame);
    var first = Cubes();
    Assert.Equal(10, first.Length);
    foreach (var cube in first) {
      var p = cube.transform.position;
      Assert.Equal(Time.time, cube.GetComponent<CubeData>().CreationTime);
      Assert.NotNull(cube.GetComponent<Rigidbody>());
      Assert.NotEqual(Color.black, cube.GetComponent<MeshRenderer>().material.color);
      Assert.InRange(cube.transform.localScale.x, 1, 1.5f);
      Assert.True(Math.Abs(p.x) <= 800 && Math.Abs(p.y) <= 400 && p.z == 600);
    }
    // Counting the first frame, 401 steps at ten cubes each make 4010, so a count of exactly 4000
    // means the oldest have been removed.
    for (var i = 0; i < 400; i++) {
      Scene.Step(0.001f);
    }
    Assert.Equal(4000, Cubes().Length);
    Assert.DoesNotContain(first[0], Scene.Objects);
    // Material derives from Object, so this == is true for a destroyed material as well as for
    // none.
    Assert.True(first[0].GetComponent<MeshRenderer>().material == null);
  }

  [Fact]
  public void TheBlastAfterFiveSecondsPushesCubesAwayFromTheCentre()
  {
    Program.BuildScene();
    Run(4.9f);
    // The before and after distances stay aligned by index so that Zip pairs each cube with its
    // own earlier distance.
    var near = Cubes().Where(c => Distance(c) < 700).ToArray();
    var before = near.Select(Distance).ToArray();
    Run(0.3f);
    Assert.All(near.Zip(before), pair => Assert.True(Distance(pair.First) > pair.Second));
  }

  [Fact]
  public void ABlackStarAppearsAtOneSecondAndGoesThreeSecondsLater()
  {
    Program.BuildScene();
    Run(0.9f);
    Assert.Empty(Named("BlackStar"));
    Run(0.2f);
    var star = Assert.Single(Named("BlackStar"));
    Assert.Equal(100, star.transform.localScale.x);
    Assert.NotEqual(new Vector3(), star.GetComponent<Rigidbody>().velocity);
    Run(3);
    Assert.DoesNotContain(star, Scene.Objects);
  }

  [Fact]
  public void HSVToRGBGivesPrimariesWrapsTheHueAndHandlesGreyAndBlack()
  {
    void Is(float r, float g, float b, Color c) => Assert.True(
      Math.Abs(c.r - r) + Math.Abs(c.g - g) + Math.Abs(c.b - b) < 0.01f, $"{c.r} {c.g} {c.b}");
    Is(1, 0, 0, Main.HSVToRGB(0, 1, 1));
    Is(0, 1, 0, Main.HSVToRGB(1 / 3f, 1, 1));
    Is(0, 0, 1, Main.HSVToRGB(2 / 3f, 1, 1));
    Is(1, 0, 0, Main.HSVToRGB(1, 1, 1));
    Is(0.5f, 0.5f, 0.5f, Main.HSVToRGB(0.3f, 0, 0.5f));
    Is(0, 0, 0, Main.HSVToRGB(0.3f, 1, 0));
  }

  [Fact]
  public void AKeyFiresARingOfPulsesOnlyAfterTheLastShotSound()
  {
    Program.BuildScene();
    Scene.Step(Frame, AnyKey);
    var pulses = Named("Pulse");
    Assert.Equal(100, pulses.Length);
    // With x and z velocities summing close to zero, the pulses must spread evenly around the
    // ring.
    Assert.True(Math.Abs(pulses.Sum(p => p.GetComponent<Rigidbody>().velocity.x)) < 1);
    Assert.True(Math.Abs(pulses.Sum(p => p.GetComponent<Rigidbody>().velocity.z)) < 1);
    // A key in the very next frame must not add a second ring.
    Scene.Step(Frame, AnyKey);
    Assert.Equal(100, Named("Pulse").Length);
    Run(10);
    Assert.Empty(Named("Pulse"));
  }

  [Fact]
  public void ShotsDrainTheLabelUntilTheBlackStarEndsTheGame()
  {
    Program.BuildScene();
    Scene.Step(Frame, AnyKey);
    var shot = Time.time;
    // Waits for the label to leave its full-charge text, which must take 2 to 3 s after the shot.
    while (GUI.LastLabel == "Black Star: 100 %") {
      Scene.Step(Frame);
    }
    Assert.InRange(Time.time - shot, 1.99f, 3 + Frame);
    // The third word of the label is the percentage left.
    Assert.InRange(100 - int.Parse(GUI.LastLabel.Split(' ')[2]), 30, 49);
    Assert.Equal(Color.yellow, GUI.LastColor);
    Run(0.5f);
    Assert.Equal(Color.white, GUI.LastColor);
    // Holds a key every frame, for at most 1000 frames, until the game quits.
    for (var i = 0; i < 1000 && !Application.HasQuit; i++) {
      Scene.Step(Frame, AnyKey);
    }
    Assert.Equal("Black Star: 0 %", GUI.LastLabel);
    Assert.True(Application.HasQuit);
    Assert.Contains(Named("BlackStar"), star => star.transform.localScale.x >= 2000);
    Assert.Equal(Color.white, Named("Player")[0].GetComponent<Camera>().backgroundColor);
  }

  [Fact]
  public void EscapeQuits()
  {
    Program.BuildScene();
    Scene.Step(Frame, KeyCode.Escape);
    Assert.True(Application.HasQuit);
  }

  [Fact]
  public void AfterFiveSecondsTheCameraSwaysBetween340And20Degrees()
  {
    float Yaw()
    {
      // Atan2 of the turned forward vector gives the heading in -180 to 180 degrees, so 340
      // degrees reads as -20.
      var forward = Named("Player")[0].transform.localRotation * new Vector3(0, 0, 1);
      return MathF.Atan2(forward.x, forward.z) * 180 / MathF.PI;
    }
    Program.BuildScene();
    Run(4.9f);
    Assert.Equal(0, Yaw());
    Run(0.5f);
    // Precision 1 means the yaw must differ from 0 after rounding to one decimal place.
    Assert.NotEqual(0, Yaw(), 1);
    for (var i = 0; i < 600; i++) {
      Scene.Step(Frame);
      Assert.InRange(Yaw(), -20.01f, 20.01f);
    }
  }
}
