/*
 * An empty MonoBehaviour with no fields, methods or event handlers.
 */
using UnityEngine;


namespace Prime31
{
	public class EtceteraEventListener : MonoBehaviour
	{
	}
}
