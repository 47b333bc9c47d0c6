using UnityEngine;

/// <summary>
/// Keeps the camera on its target, the player unless a cutscene points it elsewhere. The camera
/// keeps its own depth.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public static CameraFollow Instance;

    public Transform target;

    // Share of the distance to the target closed per second.
    private const float followSpeed = 5f;

    void Awake()
    {
        Instance = this;
    }

    void LateUpdate()
    {
        if (FindTarget())
        {
            transform.position = Vector3.Lerp(transform.position, TargetPosition(), Time.deltaTime * followSpeed);
        }
    }

    public void InstantCenter()
    {
        if (FindTarget())
        {
            transform.position = TargetPosition();
        }
    }

    private bool FindTarget()
    {
        if (target == null && PlayerMovement.Instance != null)
        {
            target = PlayerMovement.Instance.transform;
        }
        return target != null;
    }

    private Vector3 TargetPosition()
    {
        return new Vector3(target.position.x, target.position.y, transform.position.z);
    }
}
