/*
 * Switches the camera between a top view and an angled view. In the angled view, with map UI
 * closed, a one-finger horizontal drag spins the rig around its vertical axis.
 */
using UnityEngine;

public class CameraMover : MonoBehaviour
{
	[SerializeField]
	Camera cam;
	[SerializeField]
	Map map;
	[SerializeField]
	private Vector3 topPos;
	[SerializeField]
	private Vector3 topRot;
	[SerializeField]
	private float xRot;
	[SerializeField]
	private float yHeight;
	[SerializeField]
	private float zDistanceFrom;
	float yRot;

	public bool modeTop = true;
	// Start is called before the first frame update
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		if (yRot >= 360)
			yRot -= 360;
		else if (yRot < 0)
			yRot += 360;
		if (Input.touchCount > 0 && !map.UIOn && !modeTop)
		{
			// A drag starts only after one frame moves more than 8 pixels sideways, then continues
			// while the finger stays down; 20 pixels turns the rig 2 degrees.
			if (startedMoving || Mathf.Abs(Input.GetTouch(0).deltaPosition.x) > 8)
			{
				Touch touch = Input.GetTouch(0);
				startedMoving = true;
				yRot += touch.deltaPosition.x * 0.1f;
				setCameraPos(modeTop ? 0 : 1);
			}
			else
			{
				startedMoving = false;
			}
		}
		else
		{
			startedMoving = false;
		}

	}

	bool startedMoving;

	float t;

	public void switchMode()
	{
		modeTop = !modeTop;
		yRot = 0;
		setCameraPos(modeTop ? 0 : 1);
	}

	private void setCameraPos(float progress)
	{
		// Progress 0 takes the top pose and 1 takes yHeight, zDistanceFrom and xRot; x and the
		// other angles always come from the top pose.
		float amt = 1 - progress;
		transform.eulerAngles = new Vector3(0,0,0);
		cam.transform.position = new Vector3(topPos.x,topPos.y * amt + yHeight * progress, topPos.z * amt + zDistanceFrom * progress);
		cam.transform.eulerAngles = new Vector3(topRot.x * amt + xRot * progress, topRot.y, topRot.z);

		transform.eulerAngles = new Vector3(transform.eulerAngles.x, yRot, transform.eulerAngles.z);
	}
}
