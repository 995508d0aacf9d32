/*
 * Row for one achievement. It shows the name, description and rewards, plus a tick and full-alpha
 * rewards when Progress equals 1, and a red dot for a newly unlocked achievement. The locked icon
 * is a static sprite loaded once and shared by every row, while unlocked icons are cached per row.
 */
using AssetBundles;
using lib.locale;
using lib.utils;
using UnityEngine;
using UnityEngine.UI;

public class ListItemAchievementsClass : ListItemBaseClass
{
	[SerializeField]
	private Image _achievementImage;

	[SerializeField]
	private Image _tickImage;

	[SerializeField]
	private Image _redDotImage;

	[SerializeField]
	private Text _nameText;

	[SerializeField]
	private Text _descText;

	/// <summary>
	/// Static, so it is loaded by the first row to initialise and reused by the rest.
	/// </summary>
	protected static Sprite _achievementLockedTexture;
	private Sprite _achievementSprite;


	public override void Initialise()
	{
		base.Initialise();

		if (_achievementLockedTexture == null)
			_achievementLockedTexture = AssetBundleManager.LoadSprite("zkassets", "icon-achievement-locked", false);

	}

	protected override void  OnDisable()
	{
		// Hiding the dot on disable means a new-unlock marker stays visible only until the row is
		// first disabled.
		if (enabled && _redDotImage.gameObject.activeSelf)
		{
			_redDotImage.gameObject.SetActive(false);
		}
		base.OnDisable();
	}

	public override void RunTimeReset()
	{
		if (Data != null)
		{
			ListItemDataAchievementClass achievementData = (ListItemDataAchievementClass)Data;
			// Only an exact 1 counts as unlocked, so 0.99 still shows the locked icon at 0.3
			// alpha.
			bool unlocked = achievementData.Progress == 1;

			_nameText.text = achievementData.Name;
			_descText.text = achievementData.Description;
			_rewardsPanel.UpdateRewardIcons(achievementData.Rewards);
			_tickImage.enabled = unlocked;
			_rewardsPanel.SetAlpha(unlocked ? 1 : 0.3f);
			if (achievementData.JustUnlocked)
			{
				_redDotImage.gameObject.SetActive(achievementData.JustUnlocked);
				// Clearing the flag on the data stops the dot from coming back when the same data
				// is shown again.
				achievementData.JustUnlocked = false;
			}
			
			//Achievement Icon
			//Cache the sprite for efficiency
			if (unlocked)
			{
				// The cached icon is loaded again when a reused row shows another achievement.
				if (_achievementSprite == null || _achievementSprite.name != achievementData.Icon)
					_achievementSprite = AssetBundleManager.LoadSprite("zkassets", achievementData.Icon, false);
				
				_achievementImage.sprite = _achievementSprite;
			}
			else
			{
				_achievementImage.sprite = _achievementLockedTexture;
			}
		}
	}

}
