// Stands in for Tanks.CameraControl.ScreenShakeController of the Unity Tanks sample: shakes the camera it sits on.
using Tanks.Utilities;
using UnityEngine;

namespace Tanks.CameraControl
{
    public class ScreenShakeController : Singleton<ScreenShakeController>
    {
        // Offset in units at magnitude 1.
        public float m_MaxOffset = 1f;

        Vector3 restPosition;
        float shakeStart;
        float shakeEnd;
        float shakeMagnitude;

        public void DoShake(Vector3 position, float magnitude, float duration)
        {
            if (shakeMagnitude <= 0)
            {
                restPosition = transform.localPosition;
            }
            shakeStart = Time.time;
            shakeEnd = Time.time + duration;
            shakeMagnitude = Mathf.Max(shakeMagnitude, magnitude);
        }

        void LateUpdate()
        {
            if (shakeMagnitude <= 0)
            {
                return;
            }
            if (Time.time >= shakeEnd)
            {
                transform.localPosition = restPosition;
                shakeMagnitude = 0;
                return;
            }
            // The shake fades out over its duration.
            float left = (shakeEnd - Time.time) / (shakeEnd - shakeStart);
            Vector2 offset = Random.insideUnitCircle * shakeMagnitude * m_MaxOffset * left;
            transform.localPosition = restPosition + new Vector3(offset.x, offset.y, 0);
        }
    }
}
