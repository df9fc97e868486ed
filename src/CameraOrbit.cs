/*
 * Orbits the camera around its parent pivot. Scroll or a middle-button drag turns yaw and pitch,
 * or, with Left Shift held, vertical input changes the distance instead. LateUpdate then eases the
 * pivot and camera toward these targets each frame. Start reads the starting yaw, pitch and
 * distance, so the camera must be a child of the pivot, placed on its local negative z axis.
 */
using UnityEngine;

public class CameraOrbit : MonoBehaviour
{
    protected Transform camera_transform_;
    protected Transform pivot_transform_;

    protected Vector3 local_rotation_;
    protected float camera_distance_;

    public float rotate_sensitivity_ = 4.0f;
    public float scroll_sensitivity_ = 2.0f;

    public float orbit_dampening_ = 10.0f;
    public float scroll_dampening_ = 6f;

    // Start is called before the first frame update
    void Start()
    {
        camera_transform_ = transform;
        pivot_transform_ = transform.parent;

        Vector3 rot = pivot_transform_.rotation.eulerAngles;
        // Stored as (yaw, pitch): x takes the pivot's Y euler angle and y its X angle, and
        // Quaternion.Euler below swaps them back.
        local_rotation_ = new Vector3(rot.y, rot.x, rot.z);
        camera_distance_ = -camera_transform_.localPosition.z;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void LateUpdate() {
        if (Input.mouseScrollDelta.magnitude != 0) {
            local_rotation_.x += Input.mouseScrollDelta.x * rotate_sensitivity_;

            if (!Input.GetKey(KeyCode.LeftShift)) {
                local_rotation_.y += Input.mouseScrollDelta.y * rotate_sensitivity_;
                // Pitch stays between 0, level, and 90 degrees, looking straight down.
                local_rotation_.y = Mathf.Clamp(local_rotation_.y, 0f, 90f);
            }
            else {
                float camera_distance_delta = Input.mouseScrollDelta.y * scroll_sensitivity_;
                // Zoom scales with the current distance: at 10 units, one scroll notch at
                // sensitivity 2 moves 2 * 10 * 0.3 = 6 units in, to 4, which the clamp raises to
                // 6.
                camera_distance_delta *= camera_distance_ * 0.3f;
                camera_distance_ += -camera_distance_delta;
                camera_distance_ = Mathf.Clamp(camera_distance_, 6f, 18f);
            }

        }
        else if (Input.GetMouseButton(2)) {
            local_rotation_.x += Input.GetAxis("Mouse X") * rotate_sensitivity_ * 0.8f;

            if (!Input.GetKey(KeyCode.LeftShift)) {
                local_rotation_.y += -Input.GetAxis("Mouse Y") * rotate_sensitivity_ * 0.5f;
                local_rotation_.y = Mathf.Clamp(local_rotation_.y, 0f, 90f);
            }
            else {
                float camera_distance_delta = Input.GetAxis("Mouse Y") * scroll_sensitivity_;
                camera_distance_delta *= camera_distance_ * 0.3f;
                camera_distance_ += -camera_distance_delta;
                camera_distance_ = Mathf.Clamp(camera_distance_, 6f, 18f);
            }
        }

        Quaternion target_rotation = Quaternion.Euler(local_rotation_.y, local_rotation_.x, 0);

        // Lerp with factor deltaTime * dampening closes a fixed share of the remaining gap each
        // frame, about a sixth at 60 fps with dampening 10.
        pivot_transform_.rotation = Quaternion.Lerp(pivot_transform_.rotation, target_rotation, Time.deltaTime * orbit_dampening_);

        if (camera_transform_.localPosition.z != -camera_distance_) {
            camera_transform_.localPosition = new Vector3(0f, 0f, Mathf.Lerp(camera_transform_.localPosition.z, -camera_distance_, Time.deltaTime * scroll_dampening_));
        }
    }


}
