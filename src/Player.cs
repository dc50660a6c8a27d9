/*
 * Drives the player's view and weapon: after a 5 s delay the object swings between yaw 340° and
 * 20°, and each key press fires a ring of 100 pulses unless the last shot's sound is still
 * playing. Each shot uses delayed invokes to end the shooting lock, remove its pulses after 10 s
 * and take 30–49 points off the integrity shown on screen. At 0 a black star grows in front of the
 * view until the application quits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Player : MonoBehaviour
{
  float fontFactor;

  float t = 0.5f;

  bool allowedToRotate;

  public Font Font;
  public GameObject BlackStarPrefab;

  AudioSource shootAudioSource;
  AudioSource cantShootAudioSource;

  public GameObject PulsePrefab;

  Queue<List<GameObject>> pulses = new Queue<List<GameObject>>();

  bool rotatingRight;
  bool shooting;

  GameObject blackStar;
  float blackStarScale = 1;

  int integrity = 100;
  Color textColor = Color.white;

  // Use this for initialization
  void Start()
  {
    Invoke("StartRotation", 5);

    shootAudioSource = GetComponents<AudioSource>().First(x => x.clip.name == "PulseRainbowShot");
    cantShootAudioSource = GetComponents<AudioSource>().First(x => x.clip.name == "CantShoot");

    fontFactor = Screen.width / 1980f;
  }

  void StartRotation()
  {
    allowedToRotate = true;
  }

  void AutoRotate()
  {
    if (allowedToRotate) {
      float speed;
      // Speed falls toward 0 as t nears the end being approached, easing into each turn; the 0.01
      // floor keeps t moving so it still reaches 0 or 1.
      if (rotatingRight) {
        speed = 0.8f * (1 - t);
      } else {
        speed = 0.8f * t;
      }
      if (Mathf.Abs(speed) < 0.01) {
        speed = 0.01f;
      }
      t += Time.deltaTime * (!rotatingRight ? -1 : 1) * speed * 0.8f;

      // LerpAngle takes the short way through 0°, so the swing spans 40°.
      var y = Mathf.LerpAngle(340, 20, t);

      transform.localRotation = Quaternion.Euler(new Vector3(0, y, 0));

      bool swapRotation = false;

      if (rotatingRight) {
        swapRotation = t >= 1;
      } else {
        swapRotation = t <= 0;
      }

      if (swapRotation) {
        rotatingRight = !rotatingRight;
      }
    } 
  }

  // Update is called once per frame
  void Update()
  {
    AutoRotate();

    if (Input.GetKeyDown(KeyCode.Escape)) {
        Application.Quit();
    } else if (Input.anyKeyDown) {
      if (!shooting) {
        Shoot();
      } else {
        cantShootAudioSource.Play();
      }
    }
  }

  void Shoot()
  {
    shooting = true;

    var MAX_PULSES = 100;
    // The angle grows by step * 2 = 3.6°, so the 100 pulses cover a full 360° starting at 270°.
    float step = 180f / MAX_PULSES;
    
    var currentAngle = 270f;

    List<GameObject> newPulses = new List<GameObject>();

    for (int i = 0; i < MAX_PULSES; i++) {
      var go = Instantiate(PulsePrefab);
      go.transform.position = new Vector3(0, -5, 0);
      go.transform.Rotate(new Vector3(0, currentAngle, 0));
      var dir = Quaternion.Euler(0, currentAngle, 0) * new Vector3(0, 0, 1);
      go.GetComponent<Rigidbody>().AddForce(dir * 1000);
      newPulses.Add(go);

      currentAngle += step * 2;
    }

    pulses.Enqueue(newPulses);

    shootAudioSource.Play();

    // Clears the lock when the shot sound ends; key presses until then only play the can't-shoot
    // sound.
    Invoke("StopShooting", shootAudioSource.clip.length);
    Invoke("DestroyOldestPulses", 10);
    // The int overload excludes the maximum, so the hit lands 2 or 3 s after the shot.
    Invoke("DecreaseIntegrity", Random.Range(2, 4));
  }

  void StartDestruction()
  {
    // Shots after 0 % call this again; one black star is enough.
    if (blackStar != null) {
      return;
    }
    blackStar = Instantiate(BlackStarPrefab);
    blackStar.transform.position = new Vector3(0, 0, 1000);

    InvokeRepeating("InflateBlackStar", 0, 0.01f);
  }

  void InflateBlackStar()
  {
    blackStarScale += 10;
    blackStar.transform.localScale = new Vector3(blackStarScale, blackStarScale, blackStarScale);

    if (blackStarScale >= 2000) {
      // Stops every pending invoke on this component, including this repeating one; starting from
      // 1, the scale reaches 2001 after 200 calls.
      CancelInvoke();
      GetComponentInChildren<Camera>().backgroundColor = new Color(1, 1, 1);
      Application.Quit();
    }
  }

  void DecreaseIntegrity()
  {
    // Starting from 100, losses of 30–49 need three or four hits to reach 0.
    integrity -= Random.Range(30, 50);
    textColor = Color.yellow;
    Invoke("RestoreTextColor", 0.5f);

    if (integrity <= 0) {
      integrity = 0;
      StartDestruction();
    }
  }

  void RestoreTextColor()
  {
    textColor = Color.white;
  }

  void DestroyOldestPulses()
  {
    if (pulses.Count == 0) {
      return;
    }
    var firstPulses = pulses.Dequeue();

    foreach (var pulse in firstPulses) {
      Destroy(pulse);
    }
  }

  void StopShooting()
  {
    shooting = false;    
  }

  void OnGUI()
  {
    var style = new GUIStyle();
    style.font = Font;
    // At 990 px screen width fontFactor is 0.5, giving font size 30 and the label at 50, 50.
    style.fontSize = (int)(60 * fontFactor);
    style.normal.textColor = textColor;

    GUI.Label(new Rect(100 * fontFactor, 100 * fontFactor, Screen.width, Screen.height),
      $"Black Star: {integrity} %", 
      style);
  }
}
