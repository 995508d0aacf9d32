using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prey swimming in the pond. A few are kept around the player's fish, most of them of the
/// kinds its gem recipe asks for; one the fish swims into is eaten and another takes its place.
/// Prey ids are those of GemsData and GemDataClass (1 to 23).
/// </summary>
public static class PreyManagerClass
{
	public const int MAX_PREY = 6;
	public const int MAX_PREY_ID = 23;
	public const float EAT_DISTANCE = 12f;
	private const float SPAWN_MIN_DISTANCE = 60f;
	private const float SPAWN_MAX_DISTANCE = 160f;
	private const float DRIFT_SPEED = 3f;
	private const int SPEED_BOOST_MILLISECONDS = 5000;

	private static readonly string[] PREY_NAMES = new string[] {
		"", "Minnow", "Shrimp", "Tadpole", "WaterFlea", "Snail", "Worm", "Beetle", "Dragonfly", "Mayfly", "Moth", "Frog",
		"Cricket", "Krill", "Larva", "Ant", "Fly", "Gnat", "Ladybird", "Caddisfly", "Newt", "Leech", "Firefly", "Petal",
	};

	private class Prey
	{
		public int Id;
		public EasyMonoBehaviour View;
		public float DriftAngle;
	}

	private static PondClass _pond;
	private static readonly List<Prey> _prey = new List<Prey>();

	/// <summary>
	/// The name the prey's art is known by ("taskEat" + name in the zkassets bundle).
	/// </summary>
	public static string PreyNameFromPreyID(int inPreyId)
	{
		return (inPreyId > 0 && inPreyId < PREY_NAMES.Length) ? PREY_NAMES[inPreyId] : "Prey" + inPreyId;
	}

	/// <summary>
	/// Starts the pond's prey afresh; they appear around the fish once it swims.
	/// </summary>
	public static void InitialisePreyPools(PondClass inPond)
	{
		ClearPrey();
		_pond = inPond;
	}

	/// <summary>
	/// Moves the prey a little, lets the fish eat those it touches and keeps MAX_PREY about.
	/// </summary>
	public static void FrameUpdate(float inElapsedSeconds, int inCurrentUpdateTick)
	{
		if (_pond == null || _pond.Fish == null)
		{
			return;
		}
		FishControlClass fish = _pond.Fish;
		for (int i = _prey.Count - 1; i >= 0; i--)
		{
			Prey prey = _prey[i];
			if (prey.View == null)
			{
				_prey.RemoveAt(i);
				continue;
			}
			prey.View.SetXY(prey.View.x + Mathf.Cos(prey.DriftAngle) * DRIFT_SPEED * inElapsedSeconds, prey.View.y + Mathf.Sin(prey.DriftAngle) * DRIFT_SPEED * inElapsedSeconds);
			float distance = fish.DistanceTo(prey.View.x, prey.View.y);
			if (distance <= EAT_DISTANCE)
			{
				_prey.RemoveAt(i);
				Object.Destroy(prey.View.gameObject);
				PreyRawAttributesClass effect = AttributesFor(prey.Id, inCurrentUpdateTick);
				if (effect != null)
				{
					fish.Effects.AddEffect(effect);
				}
				_pond.PreyEaten(prey.Id);
			}
			else if (distance > SPAWN_MAX_DISTANCE * 2f)
			{
				_prey.RemoveAt(i);
				Object.Destroy(prey.View.gameObject);
			}
		}
		while (_prey.Count < MAX_PREY)
		{
			Spawn(fish);
		}
	}

	/// <summary>
	/// The nearest prey to the point; false when there is none.
	/// </summary>
	public static bool FindNearestPrey(float inX, float inY, out float outX, out float outY)
	{
		outX = 0f;
		outY = 0f;
		float nearest = float.MaxValue;
		foreach (Prey prey in _prey)
		{
			if (prey.View == null)
			{
				continue;
			}
			float dx = prey.View.x - inX;
			float dy = prey.View.y - inY;
			float distance = dx * dx + dy * dy;
			if (distance < nearest)
			{
				nearest = distance;
				outX = prey.View.x;
				outY = prey.View.y;
			}
		}
		return nearest < float.MaxValue;
	}

	/// <summary>
	/// Every fifth kind of prey makes the fish swim half as fast again for a while.
	/// </summary>
	public static PreyRawAttributesClass AttributesFor(int inPreyId, int inCurrentUpdateTick)
	{
		if (inPreyId % 5 == 0)
		{
			return new PreyRawAttributesClass(EffectsClass.UNIQUE_SPEED_BOOST, 0.5f, inCurrentUpdateTick + SPEED_BOOST_MILLISECONDS);
		}
		return null;
	}

	private static void Spawn(FishControlClass inFish)
	{
		Prey prey = new Prey();
		prey.Id = ChoosePreyId(inFish.Genetics);
		GameObject view = new GameObject("Prey" + prey.Id);
		view.AddComponent<SpriteRenderer>();
		prey.View = view.AddComponent<EasyMonoBehaviour>();
		prey.View.transform.SetParent(_pond.Environment.transform, false);
		float angle = Random.Range(0f, Mathf.PI * 2f);
		float distance = Random.Range(SPAWN_MIN_DISTANCE, SPAWN_MAX_DISTANCE);
		prey.View.SetXY(inFish.x + Mathf.Cos(angle) * distance, inFish.y + Mathf.Sin(angle) * distance);
		prey.DriftAngle = Random.Range(0f, Mathf.PI * 2f);
		_prey.Add(prey);
	}

	/// <summary>
	/// Two in three are kinds the fish's recipe still needs.
	/// </summary>
	private static int ChoosePreyId(GeneticsClass inGenetics)
	{
		List<int> wanted = inGenetics != null && inGenetics.Gems.Ready ? inGenetics.Gems.PreyIdList : null;
		if (wanted != null && wanted.Count > 0 && Random.Range(0, 3) < 2)
		{
			return wanted[Random.Range(0, wanted.Count)];
		}
		return Random.Range(1, MAX_PREY_ID + 1);
	}

	private static void ClearPrey()
	{
		foreach (Prey prey in _prey)
		{
			if (prey.View != null)
			{
				Object.Destroy(prey.View.gameObject);
			}
		}
		_prey.Clear();
	}
}
