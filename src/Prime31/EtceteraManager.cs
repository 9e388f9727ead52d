/*
 * An empty subclass of AbstractManager adding no members.
 */
using UnityEngine;


namespace Prime31
{
	public class EtceteraManager : AbstractManager
	{

	}
}
