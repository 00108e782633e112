using System;
using System.Globalization;

namespace EVTADOR.VIRTUi.iQube
{
	/// <summary>
	/// Defining an attribute to hold the description for the enum
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class EdpEnumDescriptionAttribute : Attribute
	{
        private string m_description = "";
 
		/// <summary>
		/// Creates an instance of the attribute to hold the description
		/// </summary>
		/// <param name="description"></param>
        public EdpEnumDescriptionAttribute(string description)
		{
            m_description = description;
		}

		/// <summary>
		/// Returns the first member whose description matches newValue, ignoring case with
		/// invariant culture rules, or null when none matches. A null newValue matches only a
		/// member whose description is null. If two members share a description, the one listed
		/// first wins.
		/// </summary>
		public static object FindEnumValue(string newValue, Type enumType)
		{
			object returnValue = null;
			foreach (string enumString in Enum.GetNames(enumType))
			{
				object enumMember = Enum.Parse(enumType, enumString ,true);
				// Every member of enumType must carry this attribute, otherwise the array index
				// inside FromMember throws.
				string description = EdpEnumDescriptionAttribute.FromMember(enumMember);
				if (string.Compare(description, newValue, true, CultureInfo.InvariantCulture) == 0)
				{
					returnValue = enumMember; 
					break;
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Returns the description for the enum member <see cref="Description"/>
		/// </summary>
		/// <param name="o">Enum member.</param>
		/// <returns>Attribute that was set the member when it was defined.</returns>
        public static string FromMember(object o)
		{
			// o must be a single named enum member. ToString on a combined or undefined value
			// gives a text with no matching member, and the lookup throws.
			Type t = o.GetType();
			string strEnumMember = o.ToString();
			return ((EdpEnumDescriptionAttribute)t.GetMember(strEnumMember)[0].
                GetCustomAttributes(typeof(EdpEnumDescriptionAttribute), false)[0]).Description;
		}

		/// <summary>
		/// Returns the description for the enum itself (if set)
		/// </summary>
		/// <param name="o">Enum member.</param>
		/// <returns>Attribute that was set the member when it was defined.</returns>
        public static string FromType(object o)
		{
			Type t = o.GetType();
			// Null when the enum type carries no such attribute.
			object[] attributes = t.GetCustomAttributes(typeof(EdpEnumDescriptionAttribute), false);
			return attributes.Length > 0 ? ((EdpEnumDescriptionAttribute)attributes[0]).Description : null;
		}

        /// <summary>
        /// Property to return the EDP enum description
        /// </summary>
        public string Description
		{
			get
			{
                return m_description;
			}
			set
			{
                m_description = value;
			}
		}
	}
}
