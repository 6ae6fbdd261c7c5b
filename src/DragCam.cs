/*
 * Pans the camera vertically by dragging. A press records the start position and the viewport
 * point, and holding the button moves the camera against the drag at ten units per screen height,
 * with x fixed at 0. Release snaps the camera to ±1.495 if it left the band from -1.5 to 1.5.
 */
using UnityEngine;

public class DragCam : MonoBehaviour
{
    Vector3 oldPos;
    Vector3 panOrigin;
    float panSpeed = 10f;
    void Start()
    {

    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            oldPos = transform.position;
            panOrigin = Camera.main.ScreenToViewportPoint(Input.mousePosition);
        }
        if (Input.GetMouseButton(0))
        {
            Vector3 pos = Camera.main.ScreenToViewportPoint(Input.mousePosition) - panOrigin;
            pos.x = 0;
            // Once y leaves the band, dragging no longer moves the camera until the button is
            // released.
            if (transform.position.y < 1.5f && transform.position.y > -1.5f)
                transform.position = oldPos + (-pos * panSpeed);
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (transform.position.y < 1.5f && transform.position.y > -1.5f)
            { transform.position = transform.position; }
            else if (transform.position.y >= 1.5f)
            {
                transform.position = new Vector3(0, 1.495f, -10);
            }
            else if (transform.position.y < 1.5f)
            {
                transform.position = new Vector3(0, -1.495f, -10);
            }
        }
    }
}
