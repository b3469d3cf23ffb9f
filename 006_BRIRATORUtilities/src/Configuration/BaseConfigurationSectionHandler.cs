using System;
using System.Data;
using System.Xml;
using System.Reflection;
using System.Collections;
using System.Configuration;

namespace BRIRATOR.Utilities.Configuration
{
	/// <summary>
	/// Standard implementation of the IConfigurationSectionHandler to provie easy and fast 
	/// access to applicaiton settings within App.config and Web.config of your ASP.NET application.
	/// </summary>
	/// <example>
	///		Within the app.config or web.config you can define the stettings within<br/>
	///		<configSections><br/>
	///			...<br/>
	///				<section name="settingsNodeName" type="BRIRATOR.Utilities.Configuration.GenericConfigurationSectionHandler, BRIRATOR.Utilities"/><br/>
	///			...<br/>
	///		</configSections<br/>
	///		<settingsNodeName settingsClassType="BRIRATOR.Applications.Configuration.GlobalSettings, yourAssemblyName"/><br/>
	/// </example>
	public abstract class BaseConfigurationSectionHandler : IConfigurationSectionHandler
	{
		#region Felder
		private Type settingsClassType;
		private object settingsClassInstance;
		#endregion

		#region Eigenschaften
		/// <summary>
		/// Gets or sets the type of the settings class that is instantiated during parsing.
		/// </summary>
		/// <value>The settings type.</value>
		protected Type SettingsClassType
		{
			get { return settingsClassType; }
			set { settingsClassType = value; }
		}

		/// <summary>
		/// Gets the settings instance that is filled with the current configuration.
		/// </summary>
		/// <value>The settings instance.</value>
		protected object SettingsClassInstance
		{
			get { return settingsClassInstance; }
		}
		#endregion

		#region Create
		/// <summary>
		/// Creates a new configuration object based on the settings within the given section. The configuration settings are mapped by attribute basis.
		/// </summary>
		/// <param name="parent">Parent object.</param>
		/// <param name="context">Configuration context object.</param>
		/// <param name="section">Section XML node with configuration data.</param>
		/// <returns>An instance of the config object.</returns>
		public virtual object Create(object parent, object context, XmlNode section)
		{
			// Subclasses must set SettingsClassType here; a null type stops Create with an
			// ArgumentException before any instance is made.
			CreateSettingsClassType();
			if (SettingsClassType == null) 
			{
				throw new ArgumentException("No valid SettingsClassType");
			}

			// A parent section must hold an instance of exactly the settings type, not a subtype;
			// its values are copied first so that this section only overrides the attributes it
			// names.
			if (parent != null)
			{
				// Mit Daten des Eltern-Elements vorbelegen
				if (parent.GetType().Equals(SettingsClassType))
				{
					settingsClassInstance = CreateMemberwiseClone(parent);
				}
				else
				{
					throw new ArgumentException("No valid parent.");
				}
			}
			else 
			{
				settingsClassInstance = Activator.CreateInstance(SettingsClassType);
				// Defaults are only applied to a fresh instance; a cloned parent keeps its values
				// and skips this hook.
				ApplyInitiellSettings();
			}

			// Parsing runs after defaults or cloning, so configured values win over both.
			ParseMembers(settingsClassInstance, section);		

			ApplyConclusionSettings();

			return settingsClassInstance;
		}

		/// <summary>
		/// Detects the type of the settings class.
		/// </summary>
		protected abstract void CreateSettingsClassType();
	
		/// <summary>
		/// Parses the given object against the XmlNode with the configuration data.
		/// </summary>
		/// <param name="obj">Object to be filled with configuration data from section node.</param>
		/// <param name="node">XmlNode, that leads to the configuration data for the object</param>
		protected virtual void ParseMembers(object obj, XmlNode node)
		{
			Type type = obj.GetType();
			// Only public members are matched, so non-public fields and properties can never be
			// set from configuration.
			MemberInfo[] members = type.GetMembers();

			// Alle Felder und Eigenschaftswerte parsen
			foreach (XmlAttribute attribut in node.Attributes)
			{
				bool fieldOrPropFound = false;
				foreach(MemberInfo member in members) 
				{
					// Names match case-insensitively, and the first matching member decides; a
					// match that is neither property nor field counts as not found.
					if (String.Compare(member.Name, attribut.Name, true) == 0) 	
					{
						if (member.MemberType == MemberTypes.Property) 
						{
							fieldOrPropFound = ParseKnownProperty(obj, (PropertyInfo)member, attribut.Value);
							break;
						}
						else if (member.MemberType == MemberTypes.Field) 
						{
							fieldOrPropFound = ParseKnownField(obj, (FieldInfo)member, attribut.Value);
							break;
						}
						break;
					}
				}
				// An attribute counts as found only when ParseValue yields a value; a member of an
				// unsupported type falls through to ParseUnknownAttribute and fails there unless a
				// subclass accepts it.
				if (!fieldOrPropFound) 
				{
					fieldOrPropFound = ParseUnknownAttribute(attribut.Name, attribut.Value);
					if (!fieldOrPropFound) 
					{
						throw new ConfigurationException("Unrecognized configuration attribute " + attribut.Name);
					}
				}
			}

			foreach (XmlNode childNode in node.ChildNodes) 
			{
				// For list settings every child element, whatever its name, becomes a new element of
				// the indexer's type, so that type needs a public parameterless constructor.
				if (obj is IList && childNode.NodeType == XmlNodeType.Element)
				{
					PropertyInfo indexerProp = type.GetProperty("Item");
					object temp = Activator.CreateInstance(indexerProp.PropertyType);
					ParseMembers(temp, childNode);
					((IList)obj).Add(temp);
				}
				else
				{
					// Child nodes with no matching member, including text and comment nodes, are
					// silently ignored here, unlike attributes.
					foreach(MemberInfo member in members) 
					{
						if (String.Compare(member.Name, childNode.Name, true) == 0) 
						{
							if (member.MemberType == MemberTypes.Property) 
							{
								PropertyInfo childProp = (PropertyInfo)member;
								// A fresh member object replaces any value cloned from the parent,
								// so nested settings are not merged with the parent's.
								object temp = Activator.CreateInstance(childProp.PropertyType);
								ParseMembers(temp, childNode);
								childProp.SetValue(obj, temp, null);
							}
							else if (member.MemberType == MemberTypes.Field) 
							{
								FieldInfo childField = (FieldInfo)member;
								object temp = Activator.CreateInstance(childField.FieldType);
								ParseMembers(temp, childNode);
								childField.SetValue(obj, temp);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Called after the settings instance has been created and before the configuration is parsed.
		/// </summary>
		/// <remarks>Useful to set default values.</remarks>
		protected virtual void ApplyInitiellSettings() {}

		/// <summary>
		/// Called after parsing and conversion.
		/// </summary>
		/// <remarks>Could be used to decrypt encrypted passwords.</remarks>
		protected virtual void ApplyConclusionSettings() {}

		/// <summary>
		/// Sets all properties of the settings type to PropertyInfo setter.
		/// </summary>
		/// <param name="obj">Settings instance.</param>
		/// <param name="property">PropertyInfo of the setter.</param>
		/// <param name="value">Parsable value string.</param>
		/// <returns>True, if know and processible property value.</returns>
		protected virtual bool ParseKnownProperty(object obj, PropertyInfo property, string value) 
		{
			// A null result means the type is not supported, and the member is left unchanged.
			object castedVal = ParseValue(property.PropertyType, value);
			if(castedVal != null)
			{
				property.SetValue(obj, castedVal, null);
			}
			return castedVal != null;
		}

		/// <summary>
		/// Sets all fields of the settings type to FieldInfo setter.
		/// </summary>
		/// <param name="obj">Settings instance.</param>
		/// <param name="field">FieldInfo of the setter.</param>
		/// <param name="value">Parsable value string.</param>
		/// <returns>True, if know and processible field value.</returns>
		protected virtual bool ParseKnownField(object obj, FieldInfo field, string value) 
		{
			object castedVal = ParseValue(field.FieldType, value);
			if(castedVal != null)
			{
				field.SetValue(obj, castedVal);
			}
			return castedVal != null;
		}

		/// <summary>
		/// Gets the object value of the string value in respect to the given type.
		/// </summary>
		/// <param name="type">Type of the targt value object.</param>
		/// <param name="value">String value to be converted.</param>
		/// <returns>Target value object in respect to type param.</returns>
		protected virtual object ParseValue(Type type, string value)
		{
			object castedVal = null;
			if (type.Equals(typeof(String))) 
			{
				castedVal = value;
			}
			else if (type.Equals(typeof(Int16)))
			{
				// Number and date parsing uses the current culture and throws on bad or
				// overflowing text, for example "40000" for an Int16.
				castedVal = Int16.Parse(value);
			}
			else if (type.Equals(typeof(Int32)))
			{
				castedVal = Int32.Parse(value);
			}
			else if (type.Equals(typeof(Int64)))
			{
				castedVal = Int64.Parse(value);
			}
			else if (type.Equals(typeof(Single)))
			{
				castedVal = Single.Parse(value);
			}
			else if (type.Equals(typeof(Double)))
			{
				castedVal = Double.Parse(value);
			}
			else if (type.Equals(typeof(Boolean)))
			{
				// Any string outside this list, including "0", "no" and "", becomes false rather
				// than failing; for example "Yes" is lowered to "yes" and gives true.
				IList trueStrings = new string[]{"1", "-1", "true", "yes", "ja"};
				castedVal = trueStrings.Contains(value.ToLower());
			}
			else if (type.Equals(typeof(Decimal)))
			{
				castedVal = Decimal.Parse(value);
			}
			else if (type.Equals(typeof(DateTime)))
			{
				castedVal = DateTime.Parse(value);
			}
			else if (type.IsEnum)
			{
				// Enum names match case-insensitively, and numeric strings are accepted too.
				castedVal = Enum.Parse(type, value, true);
			}
			return castedVal;
		}

		/// <summary>
		/// Overrideable providing quite flexible unknown object types as acceptable configuration values.
		/// </summary>
		/// <param name="name">Name of the configuration attribute.</param>
		/// <param name="value">Value of the configuration attribute.</param>
		/// <returns>True, if attribure resolved in child classes.</returns>
		/// <remarks>
		///	If you for example want to encypt a password you can store the value within
		/// the configuration as follows:
		/// pwd="base64EncPwd"
		///	</remarks>
		protected virtual bool ParseUnknownAttribute(string name, string value)
		{
			return false;
		}

		/// <summary>
		/// Generates a new instance of the object containing all data of the settigns instance before.
		/// </summary>
		/// <param name="obj">Settings instance of the parent nodes (e.g. root nodes).</param>
		/// <returns>Cloned instance of the parent nodes.</returns>
		protected virtual object CreateMemberwiseClone(object obj) 
		{
			Type type = obj.GetType();
			// The copy is shallow: reference values such as nested settings or lists are shared
			// between parent and child.
			object temp = Activator.CreateInstance(type);

			FieldInfo[] fields;
			fields = type.GetFields(BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.Instance);
			foreach (FieldInfo field in fields)
			{
				object targetVal = field.GetValue(obj);
				field.SetValue(temp, targetVal);
			}

			PropertyInfo[] properties = type.GetProperties(BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.Instance);
			foreach (PropertyInfo property in properties)
			{
				// Properties are copied after fields, so a setter with side effects can overwrite
				// field values copied just before.
				if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0) 
				{
					object targetVal = property.GetValue(obj, null);
					property.SetValue(temp, targetVal, null);
				}
			}
			return temp;
		}
		#endregion
	}
}
