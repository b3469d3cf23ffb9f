/*
 * Base for controls whose markup comes from a user control loaded from the Skin path. A subclass
 * receives that loaded control through Initialize to set it up.
 */
using System.Web;
using System.Web.UI;

namespace BRIRATOR.Utilities.Web.UI 
{
	public abstract class SkinedControl : Control, INamingContainer 
	{
		private string skin;

		protected abstract void Initialize(Control skinControl);

		public SkinedControl() 
		{
		}

		public SkinedControl(string skin) 
		{
			this.skin = skin;
		}

		public string Skin 
		{
			set 
			{
				skin = value;
			}

			get 
			{
				return skin;
			}
		}

		protected override void CreateChildControls() 
		{
			// Clearing first stops a repeated call from adding a second skin control.
			Controls.Clear();
			base.CreateChildControls();
       
			// Any failure in loading or in Initialize is swallowed. If Initialize throws, the
			// loaded control stays added.
			try 
			{
				Control skinControl = Page.LoadControl(skin);
				Controls.Add(skinControl);
				Initialize(skinControl); //Do what ever you need to do in the implementation to set properties
			} 
			catch 
			{
				//No skin, so no skin control. Never mind.
			}
		}
	}
}
