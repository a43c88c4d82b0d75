// Stands for the effects pack's EffectSettings and CollisionInfo (a projectile effect): moves toward its Target at MoveSpeed each frame and raises CollisionEnter when it arrives.
using System;
using UnityEngine;

public class CollisionInfo : EventArgs
{
}

public class EffectSettings : MonoBehaviour
{
    public float MoveSpeed = 1f;

    public event EventHandler<CollisionInfo> CollisionEnter;

    private GameObject _target;
    private bool _hasArrived;

    // Setting the target (again) starts a new flight toward it.
    public GameObject Target
    {
        get { return _target; }
        set
        {
            _target = value;
            _hasArrived = false;
        }
    }

    // A new flight also starts each time the object is enabled.
    private void OnEnable()
    {
        _hasArrived = false;
    }

    private void Update()
    {
        if (_target == null || _hasArrived)
        {
            return;
        }

        Vector3 targetPosition = _target.transform.position;
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, MoveSpeed * Time.deltaTime);
        if (transform.position == targetPosition)
        {
            _hasArrived = true;
            if (CollisionEnter != null)
            {
                CollisionEnter(this, new CollisionInfo());
            }
        }
    }
}
