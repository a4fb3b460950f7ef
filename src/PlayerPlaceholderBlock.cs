/*
 * Moves the player, and optionally a character, onto this block's marker transforms.
 */
using UnityEngine;

public class PlayerPlaceholderBlock : MonoBehaviour {

	public GameObject placeholder, characterPlaceholder;

	public void Initialize(GameObject playerObj, GameObject character = null)
	{
		playerObj.transform.position = placeholder.transform.position;

		if (character != null)
		{
			character.transform.position = characterPlaceholder.transform.position;
		}
	}

}
