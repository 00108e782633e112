using System;
using System.Globalization;

namespace EVTADOR.VIRTUi.iQube
{
	/// <summary>
	/// Defining an attribute to hold the EDP command for the enum
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class EdpEnumAttribute : Attribute
	{
		private string m_edpCommandText = "";
        
		/// <summary>
		/// Creates an instance of the attribute to hold the Command Text
		/// </summary>
		/// <param name="edpCommandText"></param>
		public EdpEnumAttribute(string edpCommandText)
		{
			m_edpCommandText = edpCommandText;
		}

		/// <summary>
		/// Returns the first member whose command text matches newValue, ignoring case with
		/// invariant culture rules, or null when none matches. If two members share a text, the one
		/// listed first by Enum.GetNames wins.
		/// </summary>
		public static object FindEnumValue(string newValue, Type enumType)
		{
			object returnValue = null;
			foreach (string enumString in Enum.GetNames(enumType))
			{
				object enumMember = Enum.Parse(enumType, enumString ,true);
				// Every member of enumType must carry this attribute, or FromMember throws before
				// the search ends.
				string commandText = EdpEnumAttribute.FromMember(enumMember);
				if (string.Compare(commandText, newValue, true, CultureInfo.InvariantCulture) == 0)
				{
					returnValue = enumMember; 
					break;
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Returns the command text for the enum member <see cref="EdpCommandText"/>
		/// </summary>
		/// <param name="o">Enum member.</param>
		/// <returns>Attribute that was set the member when it was defined.</returns>
		public static string FromMember(object o)
		{
			// o must be a single named member: a combined flag value or an undefined number turns
			// into a text that names no member, so the indexing throws.
			Type t = o.GetType();
			string strEnumMember = o.ToString();
			// Members that share one underlying value resolve through ToString to the same name,
			// so they share that name's command text.
			return ((EdpEnumAttribute)t.GetMember(strEnumMember)[0].
				GetCustomAttributes(typeof(EdpEnumAttribute), false)[0]).EdpCommandText;
		}

		/// <summary>
		/// Returns the command text for the enum itself (if set)
		/// </summary>
		/// <param name="o">Enum member.</param>
		/// <returns>Attribute that was set the member when it was defined.</returns>
		public static string FromType(object o)
		{
			Type t = o.GetType();
			// Null when the enum type carries no such attribute.
			object[] attributes = t.GetCustomAttributes(typeof(EdpEnumAttribute), false);
			return attributes.Length > 0 ? ((EdpEnumAttribute)attributes[0]).EdpCommandText : null;
		}

		/// <summary>
		/// Property to return the EDP command text
		/// </summary>
		public string EdpCommandText
		{
			get
			{
				return m_edpCommandText;
			}
			set
			{
				m_edpCommandText = value;
			}
		}
	}
}
