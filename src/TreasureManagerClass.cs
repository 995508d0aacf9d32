using UnityEngine;

/// <summary>
/// The treasure the server offers (its id, in UnclaimedTreasure): it shows in a flower near the
/// player's fish, and the fish claims it by swimming into it. A claim is told to the server
/// (TREASURE|id), gives the fish a bonus gem toward its recipe and raises OnTreasureClaimed.
/// </summary>
public class TreasureManagerClass : MonoBehaviour
{
	public delegate void TreasureClaimedHandler();

	public static event TreasureClaimedHandler OnTreasureClaimed;

	public static TreasureManagerClass Obj = null;

	public const float CLAIM_DISTANCE = 15f;
	private const float SHOW_DISTANCE = 80f;

	private string _unclaimedTreasure;
	private EasyMonoBehaviour _flower;

	private void Awake()
	{
		Obj = this;
	}

	private void OnDestroy()
	{
		if (Obj == this)
		{
			Obj = null;
		}
	}

	/// <summary>
	/// Setting a treasure shows it; null takes it away.
	/// </summary>
	public string UnclaimedTreasure
	{
		get { return _unclaimedTreasure; }
		set
		{
			_unclaimedTreasure = value;
			if (value == null)
			{
				HideTreasure();
			}
		}
	}

	/// <summary>
	/// A fish whose portal is crafted needs no more gems, so the treasure is dropped.
	/// </summary>
	public void GemPortalCraftedHandler()
	{
		UnclaimedTreasure = null;
	}

	public void FrameUpdate(PondClass inPond)
	{
		FishControlClass fish = inPond.Fish;
		if (_unclaimedTreasure == null || fish == null)
		{
			return;
		}
		if (_flower == null)
		{
			if (DecoratorManagerClass.Obj == null)
			{
				return;
			}
			float angle = Random.Range(0f, Mathf.PI * 2f);
			_flower = DecoratorManagerClass.Obj.PlaceFlower(inPond.Environment.transform, fish.x + Mathf.Cos(angle) * SHOW_DISTANCE, fish.y + Mathf.Sin(angle) * SHOW_DISTANCE);
		}
		else if (fish.DistanceTo(_flower.x, _flower.y) <= CLAIM_DISTANCE)
		{
			Claim(fish.Genetics);
		}
	}

	private void Claim(GeneticsClass inGenetics)
	{
		string treasure = _unclaimedTreasure;
		UnclaimedTreasure = null;
		GameClass.Obj.GameData.CurrentSession.AddAction("TREASURE|" + treasure);
		GemProgressDataClass gems = inGenetics.Gems;
		if (!gems.PortalCrafted && gems.length > 0)
		{
			gems.AwardBonusGem(gems.ResultDataForRow(0).id);
		}
		AudioClass.Play("Zen_SFX_Treasure");
		if (OnTreasureClaimed != null)
		{
			OnTreasureClaimed();
		}
	}

	private void HideTreasure()
	{
		if (_flower != null && DecoratorManagerClass.Obj != null)
		{
			DecoratorManagerClass.Obj.RemoveFlower(_flower);
		}
		_flower = null;
	}
}
