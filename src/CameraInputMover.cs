/*
 * Pans the object by dragging, using the first touch on iOS and Android and the left mouse button
 * elsewhere. On press it stores the input and object positions and then sets the position from the
 * drag distance each frame.
 */
using UnityEngine;

public class CameraInputMover : MonoBehaviour 
{
	public float panSpeed = 1.0f;

	private Vector3 mouseOrigin;

	private bool isPanning;
    private bool touchPressed = false;


    private Vector3 cameraOrigin;

	void Update () 
	{
        Vector3 inputPos = Vector3.zero;

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            if(Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // touchPressed keeps its value between frames, so only the start and end phases of
                // the touch change it.
                touchPressed = true;
            }

            if (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled))
            {
                touchPressed = false;
            }

            if (Input.touchCount > 0)
            {
                inputPos = Input.GetTouch(0).position;
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                touchPressed = true;
            }

            if (Input.GetMouseButtonUp(0))
            {
                touchPressed = false;
            }

            inputPos = Input.mousePosition;
        }

        if (touchPressed)
		{
			if(!isPanning)
			{
                mouseOrigin = inputPos;

                cameraOrigin = transform.position;

				isPanning = true;
			}
		}
		else if(isPanning)
		{
			isPanning = false;
		}

		if(isPanning)
		{
            // The screen delta is converted to viewport units and negated, so the object moves
            // against the drag; dragging across the full screen width moves it by panSpeed units.
            Vector3 movingOffset = -Camera.main.ScreenToViewportPoint(inputPos - mouseOrigin) * panSpeed;

			transform.position = cameraOrigin + movingOffset;
		}   
        
    }
}
