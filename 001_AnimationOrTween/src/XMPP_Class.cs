/*
 * Declares an empty component with no fields, methods or behavior.
 */
using UnityEngine;


public class XMPP_Class : MonoBehaviour
{
}
