/*
 * Moves the object around the main camera on an ellipse. OnEnable takes the starting angle from
 * |y| and the horizontal radius from the x offset to the camera. Update advances the angle by
 * speed each frame, and OnDisable restores speed and height to their Start values.
 */
using UnityEngine;

public class MoveAround : MonoBehaviour {

    public float speed;
    public float height;
    private float s, h,t,width;
    private float timeDuration;
    // Use this for initialization
    void Start () {
        s = speed;
        h = height;
    }
    void OnEnable()
    {
        timeDuration = Mathf.Abs(transform.position.y);
        width = transform.position.x - Camera.main.transform.position.x;
    }
	void OnDisable()
    {
        speed = s;
        height = h;
    }
	// Update is called once per frame
	void Update () {

        Vector3 pos = GameObject.Find("Main Camera").transform.position;
        timeDuration += Time.deltaTime * speed;
        float xPos =Mathf.Cos(timeDuration) *width;
        float yPos = Mathf.Sin(timeDuration) *height;
        float zPos = 0;
        transform.position = new Vector3(pos.x + xPos, pos.y + yPos, zPos);
    }
}
