/*
 * Orbit camera for the character's focus point. Update records touch input: a one-finger
 * horizontal drag rotates the camera, and a two-finger pinch zooms. LateUpdate then moves the
 * camera with the target, applies the rotation and zoom, and looks at the target. Auto-orbit is
 * switched on and off by AnimationControler. Initialize must set target before Start runs, because
 * Start reads target.position.
 */
using UnityEngine;

public class CameraControler : MonoBehaviour
{
    private Transform target;

    private float fieldOfView = 65f;
    private float rotateSpeed = 1.0f;
    private float minFieldOfView = 35f; //最小视野，防止过于折射相机而无法显示物体
    private float maxFieldOfview = 85f; //最大视野
    private Vector3 defaultPositon = new Vector3(-2.6f, 3.9f, 6.6f);

    private float zoomSpeed = 0.1f;
    private Vector2 oldPosition1 = Vector2.zero;
    private Vector2 oldPosition2 = Vector2.zero;
    private bool isZoom;

    private Vector3 lastPosition;
    private Vector2 touchDeltaPosition;
    private Vector3 startPosition;

    private bool canScreenTouch = true;
    private bool isRotateAroundSmoothly = false;
    private float rotateSmoothlySpeed = 2f;

    /// <summary>
    /// Records the target's starting position, which Initialize later uses as the follow reference.
    /// </summary>
    void Start()
    {
        startPosition = target.position;
        lastPosition = target.position;
        transform.localRotation = Quaternion.Euler(7.9f, 158.43f, 0);
    }

    void Update()
    {
        if (!canScreenTouch)
            return;

        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // Only the latest drag delta is kept; LateUpdate consumes it.
                touchDeltaPosition = Input.GetTouch(0).deltaPosition;
            }
        }

        if (Input.touchCount == 2)
        {

            if (Input.GetTouch(0).phase == TouchPhase.Began
                || Input.GetTouch(1).phase == TouchPhase.Began)
            {//当有两点触摸时，只要有一支手指触摸屏幕，就记录下B开始的位置
                oldPosition1 = Input.GetTouch(0).position;
                oldPosition2 = Input.GetTouch(1).position;
                isZoom = true;
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved
                || Input.GetTouch(1).phase == TouchPhase.Moved)
            {// 通过限制视野范围来控制镜头的缩进可节约性能
                Vector2 newPosition1 = Input.GetTouch(0).position;
                Vector2 newPosition2 = Input.GetTouch(1).position;

                // Spreading the fingers gives a positive offset and lowers the field of view. For
                // example, a distance growing from 200 to 250 moves 65 to 60.
                float offset = Vector2.Distance(newPosition1, newPosition2) - Vector2.Distance(oldPosition1, oldPosition2);

                oldPosition1 = newPosition1;
                oldPosition2 = newPosition2;

                if (fieldOfView >= minFieldOfView && fieldOfView <= maxFieldOfview)
                {
                    fieldOfView -= offset * zoomSpeed;
                    // Keeps the zoom within 35 to 85.
                    fieldOfView = Mathf.Clamp(fieldOfView, minFieldOfView, maxFieldOfview);
                }
            }
            else
            {//手指离开屏幕时，将触摸量置0  
                if (Input.GetTouch(0).phase == TouchPhase.Canceled
                 || Input.GetTouch(0).phase == TouchPhase.Ended
                 || Input.GetTouch(1).phase == TouchPhase.Canceled
                 || Input.GetTouch(1).phase == TouchPhase.Ended)
                {
                    oldPosition1 = Vector2.zero;
                    oldPosition2 = Vector2.zero;
                    isZoom = false;
                }
            }
        }
    }

    void LateUpdate()
    {
        if (target != null)
        {
            // Follows by the target's movement so the user's orbit angle is kept.
            Vector3 deltaPosition = target.position - lastPosition;

            Vector3 targetPosition = transform.position + deltaPosition;

            transform.position = targetPosition;

            if (canScreenTouch)
            {
                if (touchDeltaPosition.x > 0.001f || touchDeltaPosition.x < -0.001f)
                {
                    transform.RotateAround(target.transform.position, Vector3.up, touchDeltaPosition.x * rotateSpeed);
                    // Cleared so that each drag delta rotates the camera only once.
                    touchDeltaPosition = Vector2.zero;
                }

                if (isZoom)
                {
                    transform.GetComponent<Camera>().fieldOfView = fieldOfView;
                }
            }
            else
            {
                transform.GetComponent<Camera>().fieldOfView = 65;
            }

            lastPosition = target.position;


            transform.LookAt(target);
        }

        // Auto-orbit in degrees per second; at 4, one full circle takes 90 s.
        if (isRotateAroundSmoothly && target != null)
        {
            transform.RotateAround(target.transform.position, Vector3.up, Time.deltaTime * rotateSmoothlySpeed);
        }
    }

    public void Initialize()
    {
        target = AppController.Instance.GetCharacterFocusTransform();

        touchDeltaPosition = Vector2.zero;
        // When a target exists, following restarts from the recorded start position.
        if (target)
        {
            lastPosition = startPosition;
        }

        fieldOfView = 65;
        transform.localPosition = defaultPositon;

        transform.GetComponent<Camera>().fieldOfView = fieldOfView;

        transform.LookAt(target);
    }

    public void StartCameraRotateAroundTargetSmoothly(float speed)
    {
        this.rotateSmoothlySpeed = speed;

        isRotateAroundSmoothly = true;
    }

    public void StopCameraRotateAroundTargetSmoothly()
    {
        isRotateAroundSmoothly = false;
    }

}
