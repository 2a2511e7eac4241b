/*
 * Pushes the public fov onto this object's camera every frame, seeded from its starting field of
 * view.
 */
using UnityEngine;

public class CameraFov : MonoBehaviour
{

    private Camera _camera;
    public float fov = 60.0f;

    void Start()
    {
        _camera = gameObject.GetComponent<Camera>();
        fov = _camera.fieldOfView;
    }

    void Update()
    {
        _camera.fieldOfView = fov;
    }
}
