/*
 * Static events join the game's scripts to their listeners. Each On method invokes one event: it
 * passes EventArgs.Empty for the events without data, a fresh ShotHitPlayerEventArgs for a shot
 * hit, and the caller's arguments unchanged for the rest. Because the events are static, handlers
 * stay subscribed across scenes until they are removed, and raising an event that has no handlers
 * does nothing.
 */
using System;

// the game's events; each raiser is how the rest of the game reaches the listeners
public static class EventManager
{
	public static event EventHandler DestroyTurbo;
	public static event EventHandler TakeTurbo;
	public static event EventHandler TakeCoin;
	public static event EventHandler PlayerFall;
	public static event EventHandler EnableImmune;
	public static event EventHandler DisableImmune;
	public static event EventHandler EnableTurbo;
	public static event EventHandler DisableTurbo;
	public static event EventHandler EnableSlipSteam;
	public static event EventHandler DisableSlipSteam;
	public static event EventHandler EnableGoodReductive;
	public static event EventHandler DisableGoodReductive;
	public static event EventHandler EnableEvilReductive;
	public static event EventHandler DisableEvilReductive;
	public static event EventHandler EndRace;
	public static event EventHandler<StartRaceEventArgs> StartRace;
	public static event EventHandler<ConvertReductiveEventArgs> ConvertReductive;
	public static event EventHandler<PlayerHitEventArgs> PlayerHit;
	/// <summary>
	/// Its arguments carry no data; OnShotHitPlayer makes them itself, so callers pass only the
	/// sender.
	/// </summary>
	public static event EventHandler<ShotHitPlayerEventArgs> ShotHitPlayer;
	public static event EventHandler<OpponentHitEventArgs> OpponentHit;
	public static event EventHandler<OpponentExplosionEventArgs> OpponentExplosion;
	public static event EventHandler<OpponentShotEventArgs> OpponentShot;

	/// <summary>
	/// sender is passed through untouched and may be null; listeners get it as given.
	/// </summary>
	public static void OnDestroyTurbo(object sender)
	{
		// ?.Invoke reads the event once, so a handler removed between the check and the call
		// cannot cause a null call; handlers run synchronously, in the order they subscribed.
		DestroyTurbo?.Invoke(sender, EventArgs.Empty);
	}

	public static void OnTakeTurbo(object sender)
	{
		TakeTurbo?.Invoke(sender, EventArgs.Empty);
	}

	public static void OnTakeCoin(object sender)
	{
		TakeCoin?.Invoke(sender, EventArgs.Empty);
	}

	public static void OnPlayerFall(object sender)
	{
		PlayerFall?.Invoke(sender, EventArgs.Empty);
	}

	public static void OnEnableImmune(object sender)
	{
		EnableImmune?.Invoke(sender, EventArgs.Empty);
	}

	public static void OnDisableImmune(object sender)
	{
		DisableImmune?.Invoke(sender, EventArgs.Empty);
	}

	public static void OnEnableTurbo(object sender)
	{
		EnableTurbo?.Invoke(sender, EventArgs.Empty);
	}

	public static void OnDisableTurbo(object sender)
	{
		DisableTurbo?.Invoke(sender, EventArgs.Empty);
	}

	public static void OnEnableSlipSteam(object sender)
	{
		EnableSlipSteam?.Invoke(sender, EventArgs.Empty);
	}

	public static void OnDisableSlipSteam(object sender)
	{
		DisableSlipSteam?.Invoke(sender, EventArgs.Empty);
	}

	public static void OnEnableGoodReductive(object sender)
	{
		EnableGoodReductive?.Invoke(sender, EventArgs.Empty);
	}

	public static void OnDisableGoodReductive(object sender)
	{
		DisableGoodReductive?.Invoke(sender, EventArgs.Empty);
	}

	public static void OnEnableEvilReductive(object sender)
	{
		EnableEvilReductive?.Invoke(sender, EventArgs.Empty);
	}

	public static void OnDisableEvilReductive(object sender)
	{
		DisableEvilReductive?.Invoke(sender, EventArgs.Empty);
	}

	public static void OnEndRace(object sender)
	{
		EndRace?.Invoke(sender, EventArgs.Empty);
	}

	public static void OnStartRace(object sender, StartRaceEventArgs e)
	{
		StartRace?.Invoke(sender, e);
	}

	public static void OnConvertReductive(object sender, ConvertReductiveEventArgs e)
	{
		// Handlers get e as given; a null e reaches them as null, not as empty arguments.
		ConvertReductive?.Invoke(sender, e);
	}

	public static void OnPlayerHit(object sender, PlayerHitEventArgs e)
	{
		// FrontHit travels inside e; this method does not look at it.
		PlayerHit?.Invoke(sender, e);
	}

	public static void OnShotHitPlayer(object sender)
	{
		ShotHitPlayer?.Invoke(sender, new ShotHitPlayerEventArgs());
	}

	public static void OnOpponentHit(object sender, OpponentHitEventArgs e)
	{
		OpponentHit?.Invoke(sender, e);
	}

	public static void OnOpponentExplosion(object sender, OpponentExplosionEventArgs e)
	{
		OpponentExplosion?.Invoke(sender, e);
	}

	public static void OnOpponentShot(object sender, OpponentShotEventArgs e)
	{
		OpponentShot?.Invoke(sender, e);
	}
}
