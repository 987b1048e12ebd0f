// Stand-in for the CnControls plug-in: SimpleJoystick writes the virtual axes that CnInputManager.GetAxis reads.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CnControls
{
    public static class CnInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        // stand-in only: the joystick, the start and tests set an axis here.
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }
    }

    public class SimpleJoystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        const float MovementRange = 50f;
        // true: the stick centres where the finger lands; false: it stays at its place.
        public bool SnapsToFinger = true;

        Vector2 centre;

        public void OnPointerDown(PointerEventData eventData)
        {
            Vector3 p = transform.position;
            centre = SnapsToFinger ? eventData.position : new Vector2(p.x, p.y);
            OnDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            float x = eventData.position.x - centre.x, y = eventData.position.y - centre.y;
            float len = Mathf.Max(Mathf.Sqrt(x * x + y * y), MovementRange);
            CnInputManager.SetAxis("Horizontal", x / len);
            CnInputManager.SetAxis("Vertical", y / len);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            CnInputManager.SetAxis("Horizontal", 0f);
            CnInputManager.SetAxis("Vertical", 0f);
        }
    }
}
