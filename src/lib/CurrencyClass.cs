/*
 * Turns a currency code into a display symbol and a pre flag, using a fixed static table of known
 * codes. The string constructor copies both values out of the matching table entry. When the code
 * is unknown, it marks the instance invalid with a "?" symbol instead. IsValid, Symbol and Pre
 * then read the copied fields.
 */
using System.Collections.Generic;

namespace lib
{
    namespace locale
    {
        public class CurrencyClass
        {
            /// <summary>
            /// Keys are upper-case three-letter codes, and lookups use the default case-sensitive
            /// comparer, so "usd" is not found. Symbols are not unique: $ serves USD, COP, ARS and
            /// CLP, and kr serves SEK, ISK, DKK and NOK. So a symbol cannot be mapped back to one
            /// code. Adding a key that is already present makes the collection initializer throw
            /// when the type is first used.
            /// </summary>
            public static Dictionary<string, CurrencyClass> SupportedCurrencies = new Dictionary<string, CurrencyClass>()
            {
               {"USD", new CurrencyClass("$", true) }
               , {"SGD", new CurrencyClass("S$", true) }
               , {"RON", new CurrencyClass("LEU", false) }
               , {"EUR", new CurrencyClass("€", true) }
               , {"TRY", new CurrencyClass("₺", true)}
               , { "SEK", new CurrencyClass("kr", false) }
               , { "ZAR", new CurrencyClass("R", true)}
               , { "BHD", new CurrencyClass("BD", true) }
               , { "HKD", new CurrencyClass("HK$", true) }
               , { "CHF", new CurrencyClass("Fr.", false) }
               , { "NIO", new CurrencyClass("C$", true) }
               , { "JPY", new CurrencyClass("¥", true)}
               , { "ISK", new CurrencyClass("kr", false) }
               , { "TWD", new CurrencyClass("NT$", true) }
               , { "NZD", new CurrencyClass("NZ$", true) }
               , { "CZK", new CurrencyClass("Kč", true) }
               , { "AUD", new CurrencyClass("A$", true) }
               , { "THB", new CurrencyClass("฿", true) }
               , { "BOB", new CurrencyClass("Bs", true)}
               , { "BRL", new CurrencyClass("B$", true) }
               , { "MXN", new CurrencyClass("Mex$", true) }
               , { "ILS", new CurrencyClass("₪", true) }
               , { "JOD", new CurrencyClass("JD", false) }
               , { "HNL", new CurrencyClass("L", true) }
               , { "MOP", new CurrencyClass("MOP$", true)}
               , { "COP", new CurrencyClass("$", true) }
               , { "UYU", new CurrencyClass("$U", true) }
               , { "CRC", new CurrencyClass("₡", true) }
               , { "DKK", new CurrencyClass("kr", false) }
               , { "QAR", new CurrencyClass("QR", false) }
               , { "PYG", new CurrencyClass("₲", true) }
               , { "EGP", new CurrencyClass("E£", true)}
               , { "CAD", new CurrencyClass("C$", true) }
               , { "LVL", new CurrencyClass("Ls", true) }
               , { "INR", new CurrencyClass("₹", true) }
               , { "LTL", new CurrencyClass("Lt;", false) }
               , { "KRW", new CurrencyClass("₩", true) }
               , { "GTQ", new CurrencyClass("Q", true)}
               , { "AED", new CurrencyClass("AED", false) }
               , { "VEF", new CurrencyClass("Bs.F.", true) }
               , { "SAR", new CurrencyClass("SR", false) }
               , { "NOK", new CurrencyClass("kr", false) }
               , { "UAH", new CurrencyClass("₴", true) }
               , { "DOP", new CurrencyClass("RD$", true)}
               , { "CNY", new CurrencyClass("¥", true) }
               , { "BGN", new CurrencyClass("lev", false) }
               , { "ARS", new CurrencyClass("$", true) }
               , { "PLN", new CurrencyClass("zŁ", false) }
               , { "GBP", new CurrencyClass("£", true) }
               , { "PEN", new CurrencyClass("S/.", false) }
               , { "PHP", new CurrencyClass("PhP", false)}
               , { "VND", new CurrencyClass("₫", false) }
               , { "RUB", new CurrencyClass("pyБ", false) }
               , { "RSD", new CurrencyClass("RSD", false) }
               , { "HUF", new CurrencyClass("Ft", false) }
               , { "MYR", new CurrencyClass("RM", true) }
               , { "CLP", new CurrencyClass("$", true) }
               , { "HRK", new CurrencyClass("kn", false) }
               , { "IDR", new CurrencyClass("Rp", true) }
            };
            /// <summary>
            /// Public and writable, so assigning "?" later also makes IsValid return false.
            /// </summary>
            public string symbol;
            public bool pre;

            /// <summary>
            /// Stores the pair exactly as given, with no checks; the table entries above are built
            /// this way.
            /// </summary>
            public CurrencyClass(string inSymbol, bool inPre)
            {
                symbol = inSymbol;
                pre = inPre;
            }

            /// <summary>
            /// Copies the entry's values rather than sharing the entry, so later edits to the table
            /// do not reach this instance. For example, "EUR" yields symbol € with pre true, and
            /// "PLN" yields zŁ with pre false. A null code makes TryGetValue throw
            /// ArgumentNullException.
            /// </summary>
            public CurrencyClass(string inCurrencyCode)
            {
                CurrencyClass cu = null;
                if (SupportedCurrencies.TryGetValue(inCurrencyCode, out cu))
                {
                    this.symbol = cu.symbol;
                    this.pre = cu.pre;
                }
                else
                {
                    // "?" is the marker IsValid tests for, and no table entry uses it. So only
                    // this branch produces an invalid instance, unless the field is reassigned.
                    // Pre is set to true here.
                    this.symbol = "?";
                    this.pre = true;
                }

            }

            public bool IsValid
            {
                get
                {
                    return (symbol != "?");
                }
            }

            public string Symbol
            {
                get
                {
                    return symbol;
                }
            }

            public bool Pre
            {
                get
                {
                    return pre;
                }
            }
        }
    }
}
