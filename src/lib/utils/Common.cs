using System;
using UnityEngine;
using lib.locale;

namespace lib.utils
{
	/// <summary>
	/// Shared helpers: easing, the debug log, the millisecond timer, version and time conversions,
	/// small string and bit helpers, and the device language.
	/// </summary>
	public static class Common
	{
		public const int SECONDS_PER_DAY = 86400;

		public enum Transitions
		{
			LINEAR,
			EASE_IN,
			EASE_OUT,
			EASE_OUT_BACK
		}

		/// <summary>
		/// Bit categories for OutputAppendText; ERROR lines are always written.
		/// </summary>
		[Flags]
		public enum DebugCategories : uint
		{
			ERROR = 1,
			CPROGRESS = 2,
			LOGIN = 4,
			SERVERCOMMS = 8,
			EGG = 16,
			TREASURE = 32,
			SOCIALPLATFORM = 64
		}

		/// <summary>
		/// allowDebug lets categorised lines through, allowTrace uncategorised ones.
		/// </summary>
		public static bool allowDebug = true;
		public static bool allowTrace = true;

		private static readonly DateTime _unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Maps a linear ratio from 0 to 1 to eased progress; EASE_OUT_BACK overshoots 1 before settling.
		/// </summary>
		public static float TransitionRaw(float inRatio, Transitions inTransition)
		{
			switch (inTransition)
			{
				case Transitions.EASE_IN:
					return inRatio * inRatio;

				case Transitions.EASE_OUT:
					return -inRatio * (inRatio - 2.0f);

				case Transitions.EASE_OUT_BACK:
					float overshoot = 1.70158f;
					float inverse = inRatio - 1.0f;
					return inverse * inverse * ((overshoot + 1.0f) * inverse + overshoot) + 1.0f;

				default:
					return inRatio;
			}
		}

		/// <summary>
		/// The value between inStart and inEnd after inTime of inDuration seconds; past the end it holds inEnd.
		/// </summary>
		public static float Transition(float inTime, float inStart, float inEnd, float inDuration, Transitions inTransition)
		{
			float ratio = inDuration > 0.0f ? Mathf.Clamp01(inTime / inDuration) : 1.0f;
			return inStart + (inEnd - inStart) * TransitionRaw(ratio, inTransition);
		}

		public static void OutputAppendText(string inText, uint inCategory = 0)
		{
			bool isError = (inCategory & (uint)DebugCategories.ERROR) != 0;
			if (!isError && !(inCategory == 0 ? allowTrace : allowDebug))
			{
				return;
			}

			string line = inCategory == 0 ? inText : "[" + CategoryName(inCategory) + "] " + inText;
			if (isError)
			{
				Debug.LogError(line);
			}
			else
			{
				Debug.Log(line);
			}
		}

		private static string CategoryName(uint inCategory)
		{
			if (inCategory == ColouredUnityLogHandler.DebugRed_LongOutput)
			{
				return "DebugRed";
			}
			return ((DebugCategories)inCategory).ToString();
		}

		/// <summary>
		/// Milliseconds since the app started.
		/// </summary>
		public static int getTimer()
		{
			return (int)(Time.realtimeSinceStartup * 1000.0f);
		}

		/// <summary>
		/// Compares dotted version numbers part by part, e.g. "1.10" is above "1.9"; a missing part
		/// counts as 0. Negative when inVersionA is lower, 0 when equal, positive when higher.
		/// </summary>
		public static int CompareVersionNumbers(string inVersionA, string inVersionB)
		{
			string[] partsA = (inVersionA ?? string.Empty).Split('.');
			string[] partsB = (inVersionB ?? string.Empty).Split('.');
			int count = Math.Max(partsA.Length, partsB.Length);

			for (int i = 0; i < count; i++)
			{
				int a = i < partsA.Length ? LeadingNumber(partsA[i]) : 0;
				int b = i < partsB.Length ? LeadingNumber(partsB[i]) : 0;
				if (a != b)
				{
					return a < b ? -1 : 1;
				}
			}
			return 0;
		}

		private static int LeadingNumber(string inPart)
		{
			int value = 0;
			foreach (char c in inPart.Trim())
			{
				if (c < '0' || c > '9')
				{
					break;
				}
				value = value * 10 + (c - '0');
			}
			return value;
		}

		public static double ConvertToUnixTimestampDouble(DateTime inDate)
		{
			return (inDate.ToUniversalTime() - _unixEpoch).TotalSeconds;
		}

		public static int ConvertToUnixTimestampInt(DateTime inDate)
		{
			return (int)Math.Floor(ConvertToUnixTimestampDouble(inDate));
		}

		/// <summary>
		/// E.g. ZeroPad(5) gives "05" and ZeroPad(7, 3) gives "007".
		/// </summary>
		public static string ZeroPad(int inValue, int inWidth = 2)
		{
			return inValue.ToString("D" + inWidth);
		}

		public static int NumberOfSetBits(uint inValue)
		{
			int count = 0;
			while (inValue != 0)
			{
				inValue &= inValue - 1;
				count++;
			}
			return count;
		}

		/// <summary>
		/// Substring that clips the range to the string instead of throwing.
		/// </summary>
		public static string SafeSubstring(string inText, int inStart, int inLength)
		{
			if (string.IsNullOrEmpty(inText))
			{
				return string.Empty;
			}
			int start = Mathf.Clamp(inStart, 0, inText.Length);
			int length = Mathf.Clamp(inLength, 0, inText.Length - start);
			return inText.Substring(start, length);
		}

		/// <summary>
		/// The device language as a locale code such as "en", "zh-Hans" or "pt-BR".
		/// </summary>
		public static string GetAndroidLocaleLanguage()
		{
			switch (Application.systemLanguage)
			{
				case SystemLanguage.French: return "fr";
				case SystemLanguage.Italian: return "it";
				case SystemLanguage.German: return "de";
				case SystemLanguage.Spanish: return "es";
				case SystemLanguage.Chinese: return "zh";
				case SystemLanguage.ChineseSimplified: return "zh-Hans";
				case SystemLanguage.ChineseTraditional: return "zh-Hant";
				case SystemLanguage.Japanese: return "ja";
				case SystemLanguage.Korean: return "ko";
				case SystemLanguage.Thai: return "th";
				case SystemLanguage.Portuguese: return "pt-BR";
				default: return "en";
			}
		}

		/// <summary>
		/// The largest whole unit of a delay, e.g. 7300 seconds gives "2 hours".
		/// </summary>
		public static string DelayToString(int inSeconds)
		{
			inSeconds = Math.Max(0, inSeconds);
			if (inSeconds >= SECONDS_PER_DAY)
			{
				return UnitString(inSeconds / SECONDS_PER_DAY, "day", "days");
			}
			if (inSeconds >= 3600)
			{
				return UnitString(inSeconds / 3600, "hour", "hours");
			}
			if (inSeconds >= 60)
			{
				return UnitString(inSeconds / 60, "minute", "minutes");
			}
			return UnitString(inSeconds, "second", "seconds");
		}

		/// <summary>
		/// Every non-zero unit of a delay, e.g. 7202 seconds gives "2 hours 2 seconds".
		/// </summary>
		public static string DelayToFullString(int inSeconds)
		{
			inSeconds = Math.Max(0, inSeconds);
			int days = inSeconds / SECONDS_PER_DAY;
			int hours = (inSeconds % SECONDS_PER_DAY) / 3600;
			int minutes = (inSeconds % 3600) / 60;
			int seconds = inSeconds % 60;

			string text = string.Empty;
			if (days > 0) text += " " + UnitString(days, "day", "days");
			if (hours > 0) text += " " + UnitString(hours, "hour", "hours");
			if (minutes > 0) text += " " + UnitString(minutes, "minute", "minutes");
			if (seconds > 0 || text.Length == 0) text += " " + UnitString(seconds, "second", "seconds");
			return text.Substring(1);
		}

		// The unit word goes through Loc by its own text, e.g. "days" looks up IDS_DAYS.
		private static string UnitString(int inCount, string inSingular, string inPlural)
		{
			return inCount + " " + Loc.T(inCount == 1 ? inSingular : inPlural);
		}
	}
}
