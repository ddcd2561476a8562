/*
 * Sets the main camera's orthographic size at Awake as 1.6 divided by width/height, times 3.6. A
 * 16:9 screen gives 0.9 × 3.6 = 3.24. An exact 4:3 ratio gets an extra factor of 1.1, giving 1.32
 * × 3.6 ≈ 4.75. The result is also kept in CURRENT_FOV.
 */
using UnityEngine;

public class BoardCameraScaler : MonoBehaviour
{
    public static float DEFAULT_CAMERA_SIZE = 3.6f;
    public static float DEFAULT_RATIO = 1.6f;
    public static float CURRENT_FOV;

    void Awake()
    {
        RescaleBoardCamera();
    }

    void RescaleBoardCamera()
    {
        float ratio = (float)Screen.width / Screen.height;
        float usedCoeficient = (DEFAULT_RATIO / ratio);
        if (ratio == 4f / 3f)
        {
            usedCoeficient *= 1.1f;
        }
        CURRENT_FOV = Camera.main.orthographicSize = usedCoeficient * DEFAULT_CAMERA_SIZE;
    }
}
