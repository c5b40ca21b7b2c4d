/*
 * Moves a shot toward negative local z at a speed rolled each enable, and any trigger contact
 * raises ShotHitPlayer and hides it.
 */
using System;
using UnityEngine;

public class Shot : MonoBehaviour
{
	public float speedMin;
	public float speedMax;
	private Vector3 speed = Vector3.zero;

	private void OnEnable()
	{
		speed.z = UnityEngine.Random.Range(speedMin, speedMax);
	}

	private void FixedUpdate()
	{
		transform.Translate(-speed * Time.fixedDeltaTime);
	}

	private void OnTriggerEnter(Collider other)
	{
		EventManager.OnShotHitPlayer(gameObject);
		gameObject.SetActive(false);

	}
}
