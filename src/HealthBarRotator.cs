using UnityEngine;

public class HealthBarRotator : MonoBehaviour
{
    private Camera my_camera_;
    // Start is called before the first frame update
    void Start()
    {
        my_camera_ = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        // Forward follows the camera's back and up follows the camera's down, keeping the bar
        // parallel to the screen.
        transform.LookAt(transform.position + my_camera_.transform.rotation * Vector3.back, my_camera_.transform.rotation * Vector3.down);
    }
}
