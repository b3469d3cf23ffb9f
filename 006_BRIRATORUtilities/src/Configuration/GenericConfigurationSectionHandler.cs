using System;
using System.Xml;
using System.Configuration;


namespace BRIRATOR.Utilities.Configuration
{
	/// <summary>
	/// GenericConfigurationSectionHandler implements the BaseConfigurationSectionHandler to simply 
	/// provide easy access to global configuration settings within App.config or Web.config.
	/// </summary>
	/// <example>
	///		Within app.config or web.config you configure the settings class to be instantiated as follows:<br/>
	///		<configSections><br/>
	///		...<br/>
	///			<section name="globalSettings" type="BRIRATOR.Utilities.Configuration.GenericConfigurationSectionHandler, BRIRATOR.Utilities"/><br/>
	///		...<br/>
	///		</configSections><br/>
	///<br/>
	///		<globalSettings settingsClassType="BRIRATOR.Utilities.Configuration.ConfigurationBase, BRIRATOR.Utilities"/><br/>
	///		This line means that the global configuration settings are bound to the settings class <b><i>ConfigurationBase</i></b> within<br/>
	///		the BRIRATOR.Utilities namespace. This is part of the BRIRATOR.Utilities assembly.
	/// </example>
	public class GenericConfigurationSectionHandler : BaseConfigurationSectionHandler
	{
		/// <summary>
		/// Creates a new configuration object based on the settings within the given section.
		/// </summary>
		/// <param name="parent">Parent object.</param>
		/// <param name="context">Configuration context object.</param>
		/// <param name="section">Section XML node with configuration data.</param>
		/// <returns>An instance of the config object.</returns>
		public override object Create(object parent, object context, XmlNode section)
		{
			// The settingsClassType attribute is required; when it is missing the indexer returns
			// null and this line throws a NullReferenceException.
			string typeName = section.Attributes["settingsClassType"].Value;
			// Type.GetType returns null for an unknown or unloadable name, which base.Create turns
			// into an ArgumentException.
			SettingsClassType = Type.GetType(typeName);
			return base.Create (parent, context, section);
		}

		/// <summary>
		/// Implemented to suppress exception calling empty method and sets settings class to specified by the 
		/// settingsClassType attribute.
		/// </summary>
		protected override void CreateSettingsClassType()
		{
			// SettingsClassType in Create definiert, da Instanzierung anhand des in section
			// konfigurierten Klassentypen stattfindet.
			
		}

		/// <summary>
		/// Implemented to suppress exception for unknown settingsClassType attribute.
		/// </summary>
		/// <param name="name">Name of the unknown attribute.</param>
		/// <param name="value">Value of the unknown attribute.</param>
		/// <returns>True, if attribure name is settingsClassType.</returns>
		protected override bool ParseUnknownAttribute(string name, string value)
		{
			// The settingsClassType attribute is also visited as an ordinary attribute during
			// parsing; accepting it here keeps it from raising an unrecognized attribute error
			// unless the settings class has a member of that name.
			if (name.ToLower().Equals("settingsclasstype"))
			{
				return true;
			}
			return base.ParseUnknownAttribute(name, value);
		}
	}
}
