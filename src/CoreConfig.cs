/*
 * Holds the player category and shot setting; Awake publishes the component as the static
 * Instance.
 */
using UnityEngine;

public class CoreConfig : MonoBehaviour
{
	public enum PlayersCategories
	{
		THREE1,
		THREE2
	}

	public enum GameShots
	{
		OFF,
		ON
	}

	public static CoreConfig Instance;

	public PlayersCategories playersCategory;
	public GameShots gameShots;

	private void Awake()
	{
		Instance = this;
	}
}
