using System;
using UnityEngine;

/// <summary>
/// One egg: its server id, its parents' genetics strings and the server time it was laid. It
/// incubates for PondData "eggIncubationSeconds"; hatching it sooner costs PondData
/// "hatchNowPearlsPerHour" pearls for each hour (or part of one) left.
/// </summary>
public class EggDataClass
{
	private const int DEFAULT_INCUBATION_SECONDS = 3600;
	private const int DEFAULT_HATCH_NOW_PEARLS_PER_HOUR = 5;

	private readonly int _egid;
	private readonly string _triggerFishData;
	private readonly string _partnerData;
	private readonly int _created;

	public EggDataClass(int inEgid, string inTriggerFishData, string inPartnerData, int inCreated)
	{
		_egid = inEgid;
		_triggerFishData = inTriggerFishData;
		_partnerData = inPartnerData;
		_created = inCreated;
	}

	/// <summary>
	/// An egg laid on the client, such as the one of the game's intro; egid -1 when the server has
	/// none for it.
	/// </summary>
	public EggDataClass(int inEgid, GeneticsClass inTriggerFish, GeneticsClass inPartnerFish, int inCreated)
		: this(inEgid, inTriggerFish != null ? inTriggerFish.ToString() : null, inPartnerFish != null ? inPartnerFish.ToString() : null, inCreated)
	{
	}

	public int Egid
	{
		get { return _egid; }
	}

	public string SVR_triggerFishData
	{
		get { return _triggerFishData; }
	}

	public string SVR_partnerData
	{
		get { return _partnerData; }
	}

	public static int IncubationSeconds
	{
		get { return PondDataInt("eggIncubationSeconds", DEFAULT_INCUBATION_SECONDS); }
	}

	/// <summary>
	/// Seconds until the egg can hatch, by the client's estimate of the server clock; 0 or less once
	/// it can.
	/// </summary>
	public int ClientSecondsRemainingUntilHatch
	{
		get { return _created + IncubationSeconds - GameClass.Obj.ServerTimeNow; }
	}

	/// <summary>
	/// From 0 when laid to 1 once it can hatch.
	/// </summary>
	public float PercentageOfIncubationComplete
	{
		get
		{
			int incubation = IncubationSeconds;
			return incubation <= 0 ? 1f : Mathf.Clamp01((float)(GameClass.Obj.ServerTimeNow - _created) / incubation);
		}
	}

	/// <summary>
	/// Pearls to hatch it now: one hour's price for each hour or part of one left, none once ready.
	/// </summary>
	public int HatchNowCost
	{
		get
		{
			int remaining = ClientSecondsRemainingUntilHatch;
			if (remaining <= 0)
			{
				return 0;
			}
			int hours = (remaining + 3599) / 3600;
			return hours * PondDataInt("hatchNowPearlsPerHour", DEFAULT_HATCH_NOW_PEARLS_PER_HOUR);
		}
	}

	private static int PondDataInt(string inKey, int inDefault)
	{
		GameClass game = GameClass.Obj;
		return (game != null && game.PondData != null && game.PondData.ContainsKey(inKey)) ? game.PondData[inKey].AsInt : inDefault;
	}
}
