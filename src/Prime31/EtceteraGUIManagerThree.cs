/*
 * An empty subclass of MonoBehaviourGUI adding no members.
 */
using UnityEngine;


namespace Prime31
{
	public class EtceteraGUIManagerThree : MonoBehaviourGUI
	{
	}
}
