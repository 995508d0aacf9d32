/*
 * Fades a scrollbar handle. The handle is hidden on enable and fully shown when a drag starts.
 * After a drag ends it waits DELAYTIME, then fades to zero over FADETIME. A new drag stops any
 * pending delay and running fade.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using static lib.utils.Common;
using System.Collections;

public class ScrollBarFadingClass : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEventSystemHandler
{
	#region publics & serialized privates
	private const float FADETIME = 0.5f;
	private const float DELAYTIME = 0.8f;
	
#pragma warning disable 0649
	[SerializeField] private EasyMonoBehaviour _handleImage;
#pragma warning restore 0649
	#endregion



	#region private variables
	Tween _alphaTween;
	IEnumerator _coroutine;
	#endregion



	#region private methodss
	public void OnEnable()
	{
		_handleImage.alpha = 0f;
	}

	public void OnBeginDrag(PointerEventData inEvent)
	{
		_handleImage.alpha = 1f;
		if (_coroutine != null)
		{
			StopCoroutine(_coroutine);
			_coroutine = null;
		}
		if(_alphaTween != null)
		{
			_alphaTween.Deactivate();
		}
	}

	public void OnEndDrag(PointerEventData inEvent)
	{
		// The fade coroutine is started only when the handle is active in the hierarchy.
		if(_handleImage.gameObject.activeInHierarchy)
		{
			StartCoroutine(_coroutine = FadeHandle());
		}
	}

	public void OnPointerDown(PointerEventData inEvent)
	{
		
	}

	public void OnDrag(PointerEventData inEvent)
	{
		
	}

	public void OnPointerUp(PointerEventData inEvent)
	{
		
	}

	IEnumerator FadeHandle()
	{
		yield return new WaitForSeconds(DELAYTIME);

		// One Tween is created the first time and then reset and reused for every later fade.
		if(_alphaTween == null)
		{
			_alphaTween = new Tween(_handleImage, FADETIME, Transitions.LINEAR, true);
		}
		else
		{
			_alphaTween.RunTimeReset(_handleImage, FADETIME, Transitions.LINEAR);
		}
		_alphaTween.fadeTo(0f);
		_alphaTween.Activate();
	}
	#endregion
}
