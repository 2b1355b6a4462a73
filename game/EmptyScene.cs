/*
 * Loads the scene named Loading as soon as this object starts.
 */
using UnityEngine;

public class EmptyScene : MonoBehaviour
{
	void Start ()
	{
		Application.LoadLevel ("Loading");

	}
}
