/*
 * Gives the player's center as its transform's world position.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
	public Vector3 GetCenterPos()
	{
		return transform.position;
	}
}
