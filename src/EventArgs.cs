/*
 * Payloads for the game's events: a front-hit flag, a contact point with a back-hit flag, and the
 * transform or parent a particle goes to. The start-race and shot-hit payloads carry nothing.
 */
using System;
using UnityEngine;

public class StartRaceEventArgs : EventArgs
{
}

public class ShotHitPlayerEventArgs : EventArgs
{
}

public class PlayerHitEventArgs : EventArgs
{
	public bool FrontHit { get; set; }
}

public class OpponentShotEventArgs : EventArgs
{
	public Transform ParticleParent { get; set; }
}

public class ConvertReductiveEventArgs : EventArgs
{
	public Transform MyTransform { get; set; }
}

public class OpponentHitEventArgs : EventArgs
{
	public Vector3 ContactPoint { get; set; }
	public Transform MyTransform { get; set; }
	public bool BackHit { get; set; }
}

public class OpponentExplosionEventArgs : EventArgs
{
	public Transform MyTransform { get; set; }
}
