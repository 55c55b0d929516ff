/*
 * Spins its transform every frame by rotateVector degrees per second, scaled by Time.deltaTime,
 * about local or world axes as rotateSpace selects.
 */
using UnityEngine;

namespace MagicArsenal
{
	public class MagicRotation : MonoBehaviour
	{
		public enum spaceEnum
		{
			Local,
			World
		} ;

		public spaceEnum rotateSpace = spaceEnum.Local;

		[Header ("Rotate axises by degrees per second")]
		public Vector3 rotateVector = Vector3.zero;
		
		// Use this for initialization
		void Start ()
		{
		
		}
		
		// Update is called once per frame
		void Update ()
		{
			if (rotateSpace == spaceEnum.Local) {
				// Example: rotateVector (0, 90, 0) with a 0.02 s frame turns 1.8 degrees about Y,
				// a quarter turn per second.
				transform.Rotate (rotateVector * Time.deltaTime);
			}

			if (rotateSpace == spaceEnum.World) {
				transform.Rotate (rotateVector * Time.deltaTime, Space.World);
			}
		}
	}

}
