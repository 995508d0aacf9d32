using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A MonoBehaviour with plain float properties for its local position, scale, rotation, opacity and
/// mask fill, so tweens and motion helpers can drive any object by property name. Opacity goes to
/// a CanvasGroup when there is one, else to the colour of the object's graphic or sprite.
/// </summary>
public class EasyMonoBehaviour : MonoBehaviour
{
	// Kept for objects with nothing drawn, so a value set can still be read back.
	private float _alpha = 1.0f;
	private float _maskfill = 1.0f;

	public EasyMonoBehaviour Easy
	{
		get { return this; }
	}

	public void SetXY(float inX, float inY)
	{
		x = inX;
		y = inY;
	}

	public virtual float x
	{
		get { return transform.localPosition.x; }
		set
		{
			Vector3 position = transform.localPosition;
			position.x = value;
			transform.localPosition = position;
		}
	}

	public virtual float y
	{
		get { return transform.localPosition.y; }
		set
		{
			Vector3 position = transform.localPosition;
			position.y = value;
			transform.localPosition = position;
		}
	}

	public virtual float z
	{
		get { return transform.localPosition.z; }
		set
		{
			Vector3 position = transform.localPosition;
			position.z = value;
			transform.localPosition = position;
		}
	}

	/// <summary>
	/// Uniform scale in x and y; reads the x scale.
	/// </summary>
	public virtual float scaleXY
	{
		get { return transform.localScale.x; }
		set
		{
			Vector3 scale = transform.localScale;
			scale.x = value;
			scale.y = value;
			transform.localScale = scale;
		}
	}

	public virtual float scaleX
	{
		get { return transform.localScale.x; }
		set
		{
			Vector3 scale = transform.localScale;
			scale.x = value;
			transform.localScale = scale;
		}
	}

	public virtual float scaleY
	{
		get { return transform.localScale.y; }
		set
		{
			Vector3 scale = transform.localScale;
			scale.y = value;
			transform.localScale = scale;
		}
	}

	/// <summary>
	/// Rotation about the z axis (in the screen plane).
	/// </summary>
	public virtual float rotationDegrees
	{
		get { return transform.localEulerAngles.z; }
		set { SetRotationZ(value); }
	}

	public virtual float rotationRadians
	{
		get { return transform.localEulerAngles.z * Mathf.Deg2Rad; }
		set { SetRotationZ(value * Mathf.Rad2Deg); }
	}

	private void SetRotationZ(float inDegrees)
	{
		Vector3 angles = transform.localEulerAngles;
		angles.z = inDegrees;
		transform.localEulerAngles = angles;
	}

	public virtual float alpha
	{
		get
		{
			CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
			if (canvasGroup != null)
			{
				return canvasGroup.alpha;
			}
			Graphic graphic = GetComponent<Graphic>();
			if (graphic != null)
			{
				return graphic.color.a;
			}
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				return spriteRenderer.color.a;
			}
			return _alpha;
		}
		set
		{
			_alpha = value;
			CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
			if (canvasGroup != null)
			{
				canvasGroup.alpha = value;
				return;
			}
			Graphic graphic = GetComponent<Graphic>();
			if (graphic != null)
			{
				Color colour = graphic.color;
				colour.a = value;
				graphic.color = colour;
				return;
			}
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				Color colour = spriteRenderer.color;
				colour.a = value;
				spriteRenderer.color = colour;
			}
		}
	}

	/// <summary>
	/// How much of a filled mask image shows, from 0 to 1.
	/// </summary>
	public virtual float maskfill
	{
		get
		{
			Image image = GetComponent<Image>();
			return image != null ? image.fillAmount : _maskfill;
		}
		set
		{
			_maskfill = value;
			Image image = GetComponent<Image>();
			if (image != null)
			{
				image.fillAmount = value;
			}
		}
	}
}
