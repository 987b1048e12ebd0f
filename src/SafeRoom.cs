/*
 * Shields units while they are inside this trigger. Any "Tank"- or "Enemy"-tagged collider that
 * has a Unit component gets IsProtection set to true on entry and false on exit.
 */
using BelvoTix;
using UnityEngine;

public class SafeRoom : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Tank" || other.gameObject.tag == "Enemy")
        {
            Unit unit = other.gameObject.GetComponent<Unit>();
            if (unit != null)
            {
                unit.IsProtection = true;
            }
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.tag == "Tank" || collider.gameObject.tag == "Enemy")
        {
            Unit unit = collider.gameObject.GetComponent<Unit>();
            if (unit != null)
            {
                // The flag is a plain bool with no count, so leaving any such trigger clears it.
                unit.IsProtection = false;
            }
        }
    }
}
