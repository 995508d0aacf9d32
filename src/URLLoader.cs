/*
 * Loads a URL through UnityWebRequest with a time limit per attempt, an overall time limit and
 * retries, and reports the result through events. Make adds a new loader to one shared game object
 * that survives scene loads and stores its settings there. Load starts WaitForRequest as a
 * coroutine, which sends a GET or POST, polls it each frame and retries after failures. It then
 * raises LoadSucceededEvent or LoadFailedEvent and destroys the component.
 */
using System.Collections;
using System;
using UnityEngine.Networking;
using UnityEngine;
using lib.utils;

public class URLLoader : MonoBehaviour 
{
	public event EventHandler OpenEvent;
	public event EventHandler LoadFailedEvent;
	public event EventHandler LoadSucceededEvent;

	private UnityWebRequest _www;
	private float _onErrorIntervalBeforeRetry;
	private WWWForm _form;
	private string _baseUrl;
	private bool _makeUrlUnique;
	private int _maxFailedAttempts = 3;
	private float _secondsPerAttemptTimeout = 15;
	private string _lastError;

	public delegate void CallbackDelegate(URLLoader loader);

	/// <summary>
	/// Created on first use and kept across scene loads, so every loader shares one host object.
	/// </summary>
	static private GameObject _objForGetterOnly = null;
	private static GameObject Obj
	{
		get
		{
			if (_objForGetterOnly == null)
			{
				_objForGetterOnly = new GameObject("URLLoaders");
				DontDestroyOnLoad(_objForGetterOnly);
			}

			return _objForGetterOnly;
		}
	}

	/// <summary>
	/// A value of zero or less for inMaxFailedAttempts retries without limit. Example: 3 attempts
	/// with 15 seconds each caps the whole load at 45 seconds from its start.
	/// </summary>
	public static URLLoader Make(string inURL, int inMaxFailedAttempts, float inSecondsPerAttemptTimeout, WWWForm inForm, bool inMakeUrlUnique)
	{
		// Total timeout = inMaxFailedAttempts * inSecondsPerAttemptTimeout
		const float pauseBetweenAttempts = 2;

		URLLoader ret = Obj.AddComponent<URLLoader>();

		ret._baseUrl = inURL;
		ret._maxFailedAttempts = inMaxFailedAttempts;
		ret._onErrorIntervalBeforeRetry = pauseBetweenAttempts;
		ret._secondsPerAttemptTimeout = inSecondsPerAttemptTimeout;
		ret._form = inForm;
		ret._makeUrlUnique = inMakeUrlUnique;

		return ret;
	}

	public void Load()
	{
		StartCoroutine(WaitForRequest());
	}
	
    public IEnumerator WaitForRequest()
    {
		if (OpenEvent != null)
			OpenEvent(this, EventArgs.Empty);

		bool success = false;
		bool totalTimeOut = false;
		bool maxFails = false;

		bool infiniteRetrys = _maxFailedAttempts <= 0;
		int failedAttempts = 0;
		//check inside of the loop that we haven't passed the end time.
		//if we are going to over run the end time by visiting the loop, exit
		float totalStopTime = infiniteRetrys ? float.MaxValue : Time.time + _maxFailedAttempts * _secondsPerAttemptTimeout;
		while (!success)
		{
			string finalUrl = _baseUrl;

			if (_makeUrlUnique)
			{
				if (finalUrl.Contains("?"))
				{
					finalUrl += "&";
				}
				else 
				{
					finalUrl += "?";
				}

				// Appends a bare token made of the whole-second Unix time followed by a random
				// number from 0 to 99999, so each attempt uses a different URL.
				string randomeValue = ((int)Common.ConvertToUnixTimestampDouble(DateTime.UtcNow)).ToString() + UnityEngine.Random.Range(0, 100000);
				finalUrl += randomeValue;
			}
			// A missing or empty form means a GET request.
			if (_form == null || _form.data == null || _form.data.Length == 0)
			{
				_www = UnityWebRequest.Get(finalUrl);
			}
			else
			{
				_www = UnityWebRequest.Post(finalUrl, _form);
			}

			_www.Send();
			float attemptStopTime = Time.time + _secondsPerAttemptTimeout;

			// Stops polling when the request is done or either time limit passes. A timed-out
			// attempt counts as a failure but records no error text.
			while (!_www.isDone)
			{
				if (Time.time >= totalStopTime || Time.time >= attemptStopTime)
				{
					break;
				}

				yield return null;
			}

			if (_www.isDone && !_www.isError)
			{
				success = true;
				break;
			}

			failedAttempts++;
			bool wasError = _www.isError;

			if (wasError)
			{
				_lastError = _www.error;
			}

			_www.Dispose();
			_www = null;

			if (infiniteRetrys == false && failedAttempts >= _maxFailedAttempts)
			{
				maxFails = true;
				break;
			}

			// After a timeout the next attempt starts at once. After an error it waits the pause
			// first, unless the pause would reach the overall limit, in which case it stops with
			// totalTimeOut.
			if (Time.time >= totalStopTime || (wasError && (Time.time + _onErrorIntervalBeforeRetry) >= totalStopTime))
			{
				totalTimeOut = true;
				break;
			}
			else if (wasError)
			{
				yield return new WaitForSeconds(_onErrorIntervalBeforeRetry);
			}
		}

		if (success)
		{
			if (LoadSucceededEvent != null)
				LoadSucceededEvent(this, EventArgs.Empty);
		}
		else
		{
			// An error text from an earlier failed attempt takes priority; otherwise the exit
			// reason is stored.
			if (_lastError == null)
			{
				if (totalTimeOut)
				{
					_lastError = "totalTimeOut";
				}
				else if (maxFails)
				{
					_lastError = "maxFails";
				}
				else
				{
					_lastError = "unknown exit condition";
				}
			}

			if (LoadFailedEvent != null)
				LoadFailedEvent(this, EventArgs.Empty);
		}

		// Event handlers must read www and LastError before this point. On failure www is already
		// null.
		Destroy(this);
	}

	public UnityWebRequest www
	{
		get { return _www; }
	}

	public string LastError
	{
		get { return _lastError; }
	}
}
