using System.Collections;
using AssetBundles;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Base row for a friend or a suggested friend: the name, the profile picture and an action
/// button whose tap goes to ActionButtonHandler.
/// </summary>
public class ListItemFriendBaseClass : ListItemBaseClass
{
	[SerializeField]
	protected Text _friendNameLabel;

	[SerializeField]
	protected Image _friendImage;

	[SerializeField]
	protected Button _actionButton;

	[SerializeField]
	protected Text _actionButtonText;

	public override void Initialise()
	{
		base.Initialise();
		// Removing before adding keeps one handler when Initialise runs again.
		_actionButton.onClick.RemoveListener(ActionButtonHandler);
		_actionButton.onClick.AddListener(ActionButtonHandler);
		_actionButton.onClick.RemoveListener(GameController.Obj.GenericButtonClickHandler);
		_actionButton.onClick.AddListener(GameController.Obj.GenericButtonClickHandler);
	}

	/// <summary>
	/// Shows the friend's name and picture: the row data's sprite when it has one, otherwise the
	/// default picture replaced by the download of ImageUrl.
	/// </summary>
	protected void UpdateNameAndImage()
	{
		ListItemDataFriendClass friendData = Data as ListItemDataFriendClass;
		if (friendData == null)
		{
			return;
		}
		_friendNameLabel.text = friendData.Name;

		StopAllCoroutines();
		if (friendData.ProfileSprite != null)
		{
			_friendImage.sprite = friendData.ProfileSprite;
		}
		else
		{
			_friendImage.sprite = AssetBundleManager.LoadSprite(GameClass.ASSETS_ASSETBUNDLE_NAME, "profileImgDefault", true);
			if (!string.IsNullOrEmpty(friendData.ImageUrl) && isActiveAndEnabled)
			{
				StartCoroutine(LoadProfilePicture(friendData));
			}
		}
	}

	private IEnumerator LoadProfilePicture(ListItemDataFriendClass inFriendData)
	{
		UnityWebRequest www = UnityWebRequest.GetTexture(inFriendData.ImageUrl);
		yield return www.Send();
		DownloadHandlerTexture downloadTexture = www.downloadHandler as DownloadHandlerTexture;
		if (!www.isError && downloadTexture != null && downloadTexture.texture != null && Data == inFriendData)
		{
			Texture2D texture = downloadTexture.texture;
			inFriendData.ProfileSprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			_friendImage.sprite = inFriendData.ProfileSprite;
		}
	}

	public virtual void ActionButtonHandler()
	{
	}
}
