using UnityEngine;

/// <summary>
/// Animation event receiver; the animator clips call these methods by name.
/// </summary>
public class AnimationCotroll : MonoBehaviour
{

		// Use this for initialization
		void Start ()
		{
		
		}

		// Update is called once per frame
		void Update ()
		{
		
		}

		/// <summary>
		/// Forwards the event to the ChooseFlavor on the object named "GameManager"; a missing
		/// object or component throws here.
		/// </summary>
		public void pourStart ()
		{
				GameObject.Find ("GameManager").GetComponent<ChooseFlavor> ().startFall ();
		}

		public void moveBackEnd ()
		{
				GameObject.Find ("GameManager").GetComponent<ChooseFlavor> ().moveBackEnd ();

		}
}
