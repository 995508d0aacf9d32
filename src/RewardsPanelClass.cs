using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the rewards of a rewards JSON (pearls, essence, dragon points, awakens): an icon and an
/// amount for each kind present, nothing for the others.
/// </summary>
public class RewardsPanelClass : MonoBehaviour
{
	[SerializeField] private Image _pearlsIcon;
	[SerializeField] private Text _pearlsText;
	[SerializeField] private Image _essenceIcon;
	[SerializeField] private Text _essenceText;
	[SerializeField] private Image _dragonPointsIcon;
	[SerializeField] private Text _dragonPointsText;
	[SerializeField] private Image _awakensIcon;
	[SerializeField] private Text _awakensText;

	public void UpdateRewardIcons(JSONNode inRewards)
	{
		ShowReward(inRewards, "pearls", _pearlsIcon, _pearlsText);
		ShowReward(inRewards, "essence", _essenceIcon, _essenceText);
		ShowReward(inRewards, "d_points", _dragonPointsIcon, _dragonPointsText);
		ShowReward(inRewards, "awakens", _awakensIcon, _awakensText);
	}

	private void ShowReward(JSONNode inRewards, string inKey, Image inIcon, Text inText)
	{
		bool hasReward = inRewards != null && inRewards.ContainsKey(inKey) && inRewards[inKey].AsInt > 0;
		inIcon.gameObject.SetActive(hasReward);
		inText.gameObject.SetActive(hasReward);
		inText.text = hasReward ? inRewards[inKey].AsInt.ToString() : string.Empty;
	}

	/// <summary>
	/// Fades the whole panel, for example to show rewards not yet earned.
	/// </summary>
	public void SetAlpha(float inAlpha)
	{
		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		if (canvasGroup == null)
		{
			canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}
		canvasGroup.alpha = inAlpha;
	}
}
