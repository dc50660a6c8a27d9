/*
 * Fills the scene with colored cubes: every frame adds ten physics cubes on the plane z = 600 and
 * trims the oldest so at most 4000 remain. Timers started in Start push all live cubes with an
 * explosion every four seconds and spawn short-lived black stars. The cubes list is kept oldest
 * first, which lets the trim remove from the front. The hue field carries over between cubes, so
 * colors drift slowly through the spectrum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Main : MonoBehaviour
{
  public Shader CubeShader;
  public GameObject BlackStarPrefab;

  List<GameObject> cubes = new List<GameObject>();
  float range = 800;

  float z = 600;

  float hue;

  Queue<GameObject> blackStars = new Queue<GameObject>();

	// Use this for initialization
	void Start ()
  {
    InvokeRepeating("Shoot", 5, 4);		
    InvokeRepeating("SpawnBlackStar", 1, 4);
	}
 
  void GenerateCube()
  {
    var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
    cube.transform.position = new Vector3(
      UnityEngine.Random.Range(-range, range), 
      UnityEngine.Random.Range(-range / 2, range / 2), 
      z);

    var scale = UnityEngine.Random.Range(1, 1.5f);
    cube.transform.localScale = new Vector3(scale, scale, scale);

    // A new material per cube lets each carry its own color; CleanupCubes destroys it explicitly.
    var material = new Material(CubeShader);
    material.color = HSVToRGB(hue, 1, UnityEngine.Random.Range(0.5f, 1));
    cube.GetComponent<MeshRenderer>().material = material;

    cube.AddComponent<Rigidbody>();
    cube.AddComponent<CubeData>().CreationTime = Time.time;

    cubes.Add(cube);

    // With ten cubes per frame the hue rises by 0.05 per second, so a full cycle takes about 20 s
    // before wrapping to 0.
    hue += 0.005f * Time.deltaTime;
    if (hue > 1) {
      hue = 0;
    }
  }

  void SpawnBlackStar()
  {
    var go = Instantiate(BlackStarPrefab);
    go.transform.position = new Vector3(UnityEngine.Random.Range(-range, range), 0, z * 0.5f);

    var scale = 100f;
    go.transform.localScale = new Vector3(scale, scale, scale);

    go.GetComponent<Rigidbody>().AddForce(
      new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-0.2f, 0.2f)) *
      UnityEngine.Random.Range(5000, 15000));

    blackStars.Enqueue(go);
    // Spawns are 4 s apart and each destroy runs 3 s later, so the queue head is the star spawned
    // 3 s earlier.
    Invoke("DestroyOneBlackStar", 3);
  }

  void DestroyOneBlackStar()
  {
    if (blackStars.Count == 0) {
      return;
    }
    var go = blackStars.Dequeue();
    Destroy(go);
  }

  public static Color HSVToRGB(float H, float S, float V)
  {
    if (S == 0f)
      return new Color(V, V, V);
    else if (V == 0f)
      return Color.black;
    else
    {
      Color col = Color.black;
      float Hval = H * 6f;
      int sel = Mathf.FloorToInt(Hval);
      float mod = Hval - sel;
      float v1 = V * (1f - S);
      float v2 = V * (1f - S * mod);
      float v3 = V * (1f - S * (1f - mod));
      // Adding 1 to sel sends H slightly below 0 (sel −1) to case 0 and H = 1 (sel 6) to case 7,
      // both repeating the red-side sectors. For example, H = 0.5 with S = V = 1 gives sel 3 and
      // mod 0, so case 4 yields r 0, g 1, b 1.
      switch (sel + 1)
      {
        case 0:
          col.r = V;
          col.g = v1;
          col.b = v2;
          break;
        case 1:
          col.r = V;
          col.g = v3;
          col.b = v1;
          break;
        case 2:
          col.r = v2;
          col.g = V;
          col.b = v1;
          break;
        case 3:
          col.r = v1;
          col.g = V;
          col.b = v3;
          break;
        case 4:
          col.r = v1;
          col.g = v2;
          col.b = V;
          break;
        case 5:
          col.r = v3;
          col.g = v1;
          col.b = V;
          break;
        case 6:
          col.r = V;
          col.g = v1;
          col.b = v2;
          break;
        case 7:
          col.r = V;
          col.g = v3;
          col.b = v1;
          break;
      }
      col.r = Mathf.Clamp(col.r, 0f, 1f);
      col.g = Mathf.Clamp(col.g, 0f, 1f);
      col.b = Mathf.Clamp(col.b, 0f, 1f);
      return col;
    }
  }

  void GenerateObjects()
  {
    for (int i = 0; i < 10; i++) {
      GenerateCube();  
    }
  }

  void CleanupCubes()
  {
    // Cubes are oldest first; for example, 4010 cubes gives 10 to remove, at indices 0 to 9.
    var cubesToDelete = cubes.Count - 4000;
    if (cubesToDelete <= 0) {
      return;
    }

    for (int i = 0; i < cubesToDelete; i++) {
      // Each cube has its own material, which Unity does not destroy with the cube.
      Destroy(cubes[i].GetComponent<MeshRenderer>().material);
      Destroy(cubes[i]);
    }
    
    cubes.RemoveRange(0, cubesToDelete);
  }
	
	// Update is called once per frame
	void Update ()
  {
    GenerateObjects();
    CleanupCubes();
	}

  void Shoot()
  {
    foreach (var cube in cubes) {
      cube.GetComponent<Rigidbody>().AddExplosionForce(10000, new Vector3(0, 0, z), range);
    }
    
  }

}
