/*
 * Holds one store product's details as plain settable values: index, identifier, name, raw and
 * localized price strings, an action string and a description. Prices stay strings and are never
 * parsed here.
 */
using System;

namespace lib
{
	namespace inGameStore
	{
		public class ProductClass
		{
			private	int		_index;
			private	string	_identifier;
			private	string	_name;
			private	string	_rawPrice;
			private	string	_localizedPrice;
			private	string	_action;
			private	string	_description;

			public ProductClass(int inIndex, string inIdentifier, string inName, string inRawPrice, string inLocalizedPrice, string inAction)
			{
				_index = inIndex;
				_identifier = inIdentifier;
				_name = inName;
				_rawPrice = inRawPrice;
				_localizedPrice = inLocalizedPrice;
				_action = inAction;
				// Description is not a constructor argument; it stays null until set through its
				// property.
				_description = null;
			}
			public int Index
			{
				get { return _index; }
				set { _index = value; }
			}
			public string Identifier
			{
				get { return _identifier; }
				set { _identifier = value; }
			}
			public string Name
			{
				get { return _name; }
				set { _name = value; }
			}
			public string RawPrice
			{
				get { return _rawPrice; }
				set { _rawPrice = value; }
			}
			public string LocalizedPrice
			{
				get { return _localizedPrice; }
				set { _localizedPrice = value; }
			}
			public string Action
			{
				get { return _action; }
				set { _action = value; }
			}
			public string Description
			{
				get { return _description; }
				set { _description = value; }
			}

			/// <summary>
			/// Debug text listing every field except the description.
			/// </summary>
			public override string ToString()
			{
				return "[_index=" + _index + " _identifier=" + _identifier + " _name=" + _name + " _rawPrice=" + _rawPrice + " _localizedPrice=" + _localizedPrice + " _action=" + _action + "]";
			}

		}
	}
}
