/*
 * Spins its own transform about its local forward axis at speed degrees per second until
 * togglePauseRotation pauses it.
 */
using UnityEngine;


namespace Prime31
{
	/// <summary>A simple class to rotate a gameobject</summary>
	public class CubeRotator : MonoBehaviour
	{
		private Transform _cube;
		public float speed = 15f;
		bool _shouldRotate = true;
		
		
		void Start()
		{
			_cube = transform;
		}
		
		
		void Update()
		{
			if( _shouldRotate )
				_cube.Rotate( Vector3.forward, Time.deltaTime * speed );
		}


		public void togglePauseRotation()
		{
			Debug.Log( "toggle pause" );
			_shouldRotate = !_shouldRotate;
		}
	}
}
