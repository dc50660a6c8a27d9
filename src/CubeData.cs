using UnityEngine;

public class CubeData : MonoBehaviour
{

  /// <summary>
  /// Set by Main when the cube is created, in seconds of Time.time.
  /// </summary>
  public float CreationTime;

	// Use this for initialization
	void Start ()
  {
    
  }
	
	// Update is called once per frame
	void Update ()
  {
    
  }
}
