/*
 * Rotates the object by rotationsPerSecond, using the delta from UpdateRealTimeDelta. When a
 * Rigidbody exists, it uses MoveRotation in FixedUpdate; otherwise it sets the transform rotation
 * in Update.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Spin")]
public class Spin : IgnoreTimeScale
{
    public Vector3 rotationsPerSecond = new Vector3(0f, 0.1f, 0f);

    Rigidbody mRb;
    Transform mTrans;

    void Start ()
    {
        mTrans = transform;
        // The Rigidbody is cached only once, so one added later is not used.
        mRb = rigidbody;
    }

    void Update ()
    {
        if (mRb == null)
        {
            float delta = UpdateRealTimeDelta();
            if (delta != 0f) ApplyDelta(delta);
        }
    }

    void FixedUpdate ()
    {
        if (mRb != null)
        {
            float delta = UpdateRealTimeDelta();
            if (delta != 0f) ApplyDelta(delta);
        }
    }

    public void ApplyDelta (float delta)
    {
        // The values count full turns, so multiplying by 360 gives degrees: y of 0.1 with a delta
        // of 0.5 turns 18 degrees.
        delta *= 360f;
        Quaternion rot = Quaternion.Euler(rotationsPerSecond * delta);
        if (mRb == null) mTrans.rotation = mTrans.rotation * rot;
        else mRb.MoveRotation(mRb.rotation * rot);
    }
}
