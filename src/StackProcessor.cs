using System;
using System.Collections.Generic;

/// <summary>
/// Opens the screens a server promotion names. ScreenStack lists screen class names separated by
/// commas, bottom first, e.g. "ScreenMainMenuClass,ScreenShopClass,ScreenShopDecorationClass";
/// ProductIdOfInterest, when set, is the product the decoration shop opens on.
/// </summary>
public static class StackProcessor
{
	public static string ScreenStack { get; set; }
	public static string ProductIdOfInterest { get; set; }

	/// <summary>
	/// Rewrites the navigator's stack to the named screens and clears both values. Returns false
	/// and changes nothing when the stack is empty or names something that is not a screen.
	/// </summary>
	public static bool TryProcessScreenStack()
	{
		string stack = ScreenStack;
		string productId = ProductIdOfInterest;
		ScreenStack = null;
		ProductIdOfInterest = null;

		if (string.IsNullOrEmpty(stack))
		{
			return false;
		}

		List<Type> screenTypes = new List<Type>();
		string[] names = stack.Split(',');
		for (int i = 0; i < names.Length; i++)
		{
			Type screenType = Type.GetType(names[i].Trim());
			if (screenType == null || !typeof(ScreenPanelBaseClass).IsAssignableFrom(screenType))
			{
				GameClass.HandleError("StackProcessor: " + names[i] + " in screen stack " + stack + " is not a screen", true);
				return false;
			}
			screenTypes.Add(screenType);
		}

		ScreenNavigator navigator = GameController.Obj.screenNavigator;
		navigator.RewriteStack(screenTypes.ToArray());

		ScreenShopDecorationClass decorationShop = navigator.activeScreen as ScreenShopDecorationClass;
		if (decorationShop != null && !string.IsNullOrEmpty(productId))
		{
			decorationShop.ShowPromotion(productId);
		}
		return true;
	}
}
