/*
 * Static helpers that read typed values from XML attributes. Floats are parsed with a fixed
 * dot-decimal format, so results do not depend on the machine's culture. The int, uint, float and
 * enum readers return a default instead of throwing when parsing fails. A private constructor and
 * the sealed modifier keep the class from being instantiated.
 */
using System;
using System.Drawing;
using System.Xml;

namespace PinballEditor
{
	public sealed class Util
	{
		static Util()
		{
			// Dot as the decimal separator and no group separator make parsing independent of the
			// current culture.
			g_number_format = new System.Globalization.NumberFormatInfo();
			g_number_format.NumberDecimalSeparator = ".";
			g_number_format.NumberGroupSeparator = "";
		}

		public static float ParseFloat(string str)
		{
			// A comma is replaced, so "3,25" parses as 3.25, while "1,000" becomes "1.000" and
			// parses as 1.
			str = str.Replace(',', '.');
			return float.Parse(str, g_number_format);
		}

		public static PointF	ParsePointF(XmlElement node)
		{
			if (node == null)
				return PointF.Empty;

			float	x = GetFloatAttr(node, "x");
			float	y = GetFloatAttr(node, "y");
			return new PointF(x, y);
		}

		public static string GetAttr(XmlElement node, string name)
		{
			return GetAttr(node, name, "");
		}

		public static string GetAttr(XmlElement node, string name, string def_val)
		{
			string	val = node.GetAttribute(name);
			return (val == null) ? def_val : val;
		}

		public static int GetIntAttr(XmlElement node, string name)
		{
			// Empty, malformed or overflowing text yields 0.
			try { return int.Parse(GetAttr(node, name)); }
			catch (Exception) { return 0; }
		}

		public static uint GetUIntAttr(XmlElement node, string name)
		{
			try { return uint.Parse(GetAttr(node, name)); }
			catch (Exception) { return 0; }
		}

		public static float GetFloatAttr(XmlElement node, string name)
		{
			return GetFloatAttr(node, name, 0.0f);
		}

		public static float GetFloatAttr(XmlElement node, string name,
			float def_val)
		{
			// Empty or malformed text yields def_val, which is 0 through the two-argument
			// overload.
			try { return ParseFloat(GetAttr(node, name)); }
			catch (Exception) { return def_val; }
		}

		public static object GetEnumAttr(XmlElement node, string name,
			Type enum_type, object def_val)
		{
			// Matching ignores case, so "additive" parses as Additive.
			try { return Enum.Parse(enum_type, GetAttr(node, name), true); }
			catch (Exception) { return def_val; }
		}

		private Util()
		{
		}

		/// <summary>
		/// Set once by the static constructor before any parse runs.
		/// </summary>
		private static System.Globalization.NumberFormatInfo	g_number_format;
	}
}
