using UnityEngine;

/// <summary>
/// Keeps the camera at a fixed offset from its target each frame; with no target it stays where it is.
/// </summary>
public class CameraController : MonoBehaviour {

	public Transform target;
	public Vector3 offset = new Vector3(0, 2, -10);

	public void ResetCamera(Transform newTarget){
		target = newTarget;
		LateUpdate();
	}

	void LateUpdate(){
		if (target)
			transform.position = target.position + offset;
	}
}
