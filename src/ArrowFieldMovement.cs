/*
 * Moves its object by 0.1 units per frame along x or y while W, A, S or D is held; ArrowChecker
 * reads these same keys as lane presses.
 */
using UnityEngine;

public class ArrowFieldMovement : MonoBehaviour {

    private float timeCounter;
    private float speed;
    private float width;
    private float height;

	// Use this for initialization
	void Start () {
        speed = 2;
        width = 0;
        height = 3;
	}
	
	// Update is called once per frame
	void Update () {
        Movement();	
	}

    void Movement()
    {
        if (Input.GetKey(KeyCode.W))
        {
            transform.position += new Vector3(0, 0.1f, 0);
        }
        if (Input.GetKey(KeyCode.S))
        {
            transform.position += new Vector3(0, -0.1f, 0);
        }
        if (Input.GetKey(KeyCode.A))
        {
            transform.position += new Vector3(-0.1f, 0, 0);
        }
        if (Input.GetKey(KeyCode.D))
        {
            transform.position += new Vector3(0.1f, 0, 0);
        }
    }

    /// <summary>
    /// Places the object on an ellipse around the origin with radii width and height, advancing the
    /// angle by speed radians per second.
    /// </summary>
    void Circle()
    {
        timeCounter += Time.deltaTime * speed;

        var x = Mathf.Cos(timeCounter) * width;
        var y = Mathf.Sin(timeCounter) * height;

        transform.position = new Vector2(x, y);
    }
}
