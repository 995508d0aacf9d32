/*
 * Keeps a particle system's bubbles scattered in a window around a moving fish, shifting them each
 * frame for parallax and drift and respawning any that stray too far. Initialise caches the
 * particle system, the screen size and per-slot arrays. FrameUpdate seeds every live particle once
 * particles first exist; on later calls it moves each slot and writes the whole array back to the
 * system. resetBubble chooses a new position, alpha, size and drift for one slot. SetBubbles
 * re-pushes the cached array, and UpdateMaxDistanceFromGenerator recomputes the limits and reseeds
 * every slot.
 */
using UnityEngine;
using lib.utils;
using AssetBundles;
using SimpleJSON;


public class BubblesManagerClass
{
	private ParticleSystem _bubbleParticleSystem;
	private ParticleSystem.Particle[] _particleArray;
	private float[] _horizontalFlow;
	private float[] _verticalFlow;
	private const float BUBBLE_MAX_SIZE = 5f;
	private const float SCALE_MIN = .1f;
	private const float SCALE_MAX = .9f;
	private const float ALPHA_MIN = .7f;
	private const float ALPHA_MAX = .9f;
	private const float PARALLAX_RATIO = .5f;
	private const float NO_SPAWN_ZONE_THRESHOLD = .8f;

	private float _fishPositionX;
	private float _fishPositionY;

	/// <summary>
	/// Static, so these limits are shared by all instances and each Initialise call overwrites
	/// them.
	/// </summary>
	private static float _maxDistanceFromFishX;
	private static float _maxDistanceFromFishY;

	/// <summary>
	/// Becomes true on the first FrameUpdate where GetParticles returns at least one particle;
	/// until then FrameUpdate only retries the seeding.
	/// </summary>
	private bool _initialisedBubblePositionsOnFirstFrame;
	private bool _respawnFromCenterAllowed = true;

	private float _screenWidth;
	private float _screenHeight;
	private float _bubbleZPosition;


	public BubblesManagerClass()
	{
		
	}

	public void Initialise(ParticleSystem inParticles, bool inHasFishNoSpawnUnder = true)
	{
		_bubbleParticleSystem = inParticles;
		// The system's z is the base depth: resetBubble adds a random 0-1 to it, and FrameUpdate
		// uses each bubble's offset from it as its parallax depth.
		_bubbleZPosition = _bubbleParticleSystem.transform.position.z;
		_respawnFromCenterAllowed = inHasFishNoSpawnUnder;

		_screenWidth = DeviceDetailsClass.Obj.InternalWidth;
		_screenHeight = DeviceDetailsClass.Obj.InternalHeight;

		var particleRenderer = _bubbleParticleSystem.GetComponent<ParticleSystemRenderer>();
		particleRenderer.material.mainTexture = AssetBundleManager.LoadAsset<Texture>("zkassets", "BubbleParticle", false);

		// So min max per axis - as screen is top right = 1,1 -> -1,-1
		_maxDistanceFromFishX = _screenWidth * NO_SPAWN_ZONE_THRESHOLD;
		// Example: with an internal width of 1000, a bubble is respawned once it is more than 800
		// from the fish horizontally.
		_maxDistanceFromFishY = _screenHeight * NO_SPAWN_ZONE_THRESHOLD;

		// All three arrays are sized to maxParticles so one index addresses the same slot in each;
		// the per-frame loop walks every slot, not just the live count.
		_particleArray = new ParticleSystem.Particle[_bubbleParticleSystem.main.maxParticles];
		_horizontalFlow = new float[_bubbleParticleSystem.main.maxParticles];
		_verticalFlow = new float[_bubbleParticleSystem.main.maxParticles];
	}

	void resetBubble(int inBubbleIndex, bool inIsNewBubble, float inTailPositionX = 0, float inTailPositionY = 0)
	{
		// One random value drives depth, alpha and size together, so deeper bubbles are also more
		// opaque and larger. Example: 0.5 gives a z offset of 0.5, alpha 0.8 and size 5 * 0.5 =
		// 2.5.
		var rndAlphaAndScale = Random.value;

		var rndX = Random.Range(-NO_SPAWN_ZONE_THRESHOLD, NO_SPAWN_ZONE_THRESHOLD);
		var rndY = Random.Range(-NO_SPAWN_ZONE_THRESHOLD, NO_SPAWN_ZONE_THRESHOLD);


		// Only respawned bubbles, and only when the random point falls inside the central plus or
		// minus 0.5 square, take the tail coordinates; these are added to the fish position below,
		// so they act as offsets from the fish.
		if (!inIsNewBubble && _respawnFromCenterAllowed && Mathf.Abs(rndX) < .5f && Mathf.Abs(rndY) < .5f)
		{
			rndX = inTailPositionX;
			rndY = inTailPositionY;
		}
		else
		{
			// 0-1 in each axis that scales it to screen
			rndX *= _screenWidth;
			// Example: rndX of -0.8 with a width of 1000 gives -800, right at the respawn limit.
			rndY *= _screenHeight;
		}

		// Sort out position
		_particleArray[inBubbleIndex].position = new Vector3(rndX + _fishPositionX, rndY + _fishPositionY, rndAlphaAndScale + _bubbleZPosition);

		// Sort out colour
		_particleArray[inBubbleIndex].startColor = new Color(255, 255, 255, Mathf.Lerp(ALPHA_MIN, ALPHA_MAX, rndAlphaAndScale));

		// Sort out size
		_particleArray[inBubbleIndex].startSize = BUBBLE_MAX_SIZE * Mathf.Lerp(SCALE_MIN, SCALE_MAX, rndAlphaAndScale);

		// Sort out flow
		_horizontalFlow[inBubbleIndex] = Random.Range(-SCALE_MIN, SCALE_MIN);
		// Each slot gets a fixed drift between -0.1 and 0.1 that FrameUpdate subtracts from its
		// position on every frame.
		_verticalFlow[inBubbleIndex] = Random.Range(-SCALE_MIN, SCALE_MIN);
	}

	public void FrameUpdate(float inFishPositionX, float inFishPositionY, float inFishDistanceOffsetX, float inFishDistanceOffsetY, float inTailPositionX = 0, float inTailPositionY = 0)
	{
		_fishPositionX = inFishPositionX;
		_fishPositionY = inFishPositionY;

		if (!_initialisedBubblePositionsOnFirstFrame)
		{
			// GetParticles fills the array with the live particles and returns how many it copied.
			var particleCount = _bubbleParticleSystem.GetParticles(_particleArray);

			if (particleCount > 0)  // testing as it can get one frame long on the first frame sometimes
			{

				for (var i = 0; i < particleCount; i++)
				{
					resetBubble(i, true);
				}

				_initialisedBubblePositionsOnFirstFrame = true;

				_bubbleParticleSystem.SetParticles(_particleArray, _particleArray.Length);
			}
		}
		else
		{
			for (var index = 0; index < _bubbleParticleSystem.main.maxParticles; index++)
			{
				var position = _particleArray[index].position;

				// Displacement is the fish offset times half the bubble's depth above the base z,
				// plus its drift. Example: offset 10 at depth 0.5 moves the bubble by 10 * 0.5 *
				// 0.5 = 2.5 plus drift, while a bubble at depth 0 moves only by its drift.
				position.x -= (inFishDistanceOffsetX * PARALLAX_RATIO * (position.z - _bubbleZPosition) + _horizontalFlow[index]);
				position.y -= (inFishDistanceOffsetY * PARALLAX_RATIO * (position.z - _bubbleZPosition) + _verticalFlow[index]);

				var diffX = Mathf.Abs(position.x - _fishPositionX);
				var diffY = Mathf.Abs(position.y - _fishPositionY);


				// Leaving the window on either axis is enough to respawn the bubble; otherwise the
				// moved position is stored.
				if (diffX > _maxDistanceFromFishX || diffY > _maxDistanceFromFishY)
				{
					resetBubble(index, false, inTailPositionX, inTailPositionY);
				}
				else
				{
					_particleArray[index].position = position;
				}

			}

			_bubbleParticleSystem.SetParticles(_particleArray, _particleArray.Length);

		}
	}

	/// <summary>
	/// Re-applies the cached positions without moving them, and does nothing until the first
	/// seeding has happened.
	/// </summary>
	public void SetBubbles()
	{
		if (_initialisedBubblePositionsOnFirstFrame)
		{
			_bubbleParticleSystem.SetParticles(_particleArray, _particleArray.Length);
		}
	}

	/// <summary>
	/// Reseeds every slot as a new bubble, so none is placed at the tail; nothing is pushed to the
	/// system here, so the next FrameUpdate or SetBubbles call shows the result.
	/// </summary>
	public void UpdateMaxDistanceFromGenerator()	// Re-calculate for OnApplicationFocus (coming back from background)
	{
		_maxDistanceFromFishX = _screenWidth * NO_SPAWN_ZONE_THRESHOLD;
		_maxDistanceFromFishY = _screenHeight * NO_SPAWN_ZONE_THRESHOLD;

		for (var i = 0; i < _bubbleParticleSystem.main.maxParticles; i++)
		{
			resetBubble(i, true);
		}
	}
}
